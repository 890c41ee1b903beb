/*
 * Turns an encrypted license key string into validated KeyData by decrypting it with the injected
 * strategy, parsing it with KeyData.ReadFromString, matching the component type and running the
 * validator, throwing ArgumentException on any failed check. The static Instance wires
 * SimpleLicenseDefinitionCollection.Instance, a KeyDataValidator over that same collection and a
 * DecryptionStrategie built from Const. The obsolete overload also checks the major version and
 * the license period.
 */
using System;

using Velvenor.ZenveVik.Licensing.Common;

namespace Velvenor.ZenveVik.Licensing.Client
{
	public class LicenseReader : ILicenseReader
	{
		private static LicenseReader instance;
		
		private readonly IKeyDataValidator keyDataValidator;
		private readonly IDecryptionStrategie decryptionStrategy;
		private ILicenseDefinitionCollection licenseDefinitionCollection;
		
		/// <summary>
		/// A null dependency throws ArgumentNullException, so a constructed reader never holds one.
		/// </summary>
		public LicenseReader(ILicenseDefinitionCollection licenseDefinitionCollection,
		                     IKeyDataValidator keyDataValidator,
		                     IDecryptionStrategie decryptionStrategy)
		{
			if (licenseDefinitionCollection == null) {
				throw new ArgumentNullException("licenseDefinitionCollection");
			}
			
			if (keyDataValidator == null) {
				throw new ArgumentNullException("keyDataValidator");
			}
			
			if (decryptionStrategy == null) {
				throw new ArgumentNullException("decryptionStrategy");
			}
			
			this.licenseDefinitionCollection = licenseDefinitionCollection;
			this.keyDataValidator = keyDataValidator;
			this.decryptionStrategy = decryptionStrategy;
		}
		
		public static ILicenseReader Instance
		{
			get {
				// Built on first access only; later calls return the same object.
				if (instance == null) {
					
					var licenseDefinitionCollection = SimpleLicenseDefinitionCollection.Instance;
					var keyDataValidator = new KeyDataValidator(licenseDefinitionCollection);
					var decryptionStrategy = new DecryptionStrategie(Const.Pw, Const.Salt);
					
					instance = new LicenseReader(licenseDefinitionCollection, keyDataValidator, decryptionStrategy);
				}
				
				return instance;
			}
		}
		
		/// <summary>
		/// Diese Ausprägung von ReadKey ist veraltet, neu soll die Variante ohne Prüfung
		/// der SoftwareVersion und der Dati verwendet werden.
		/// </summary>
		[Obsolete("Diese Ausprägung von ReadKey ist veraltet, neu soll die Variante ohne Prüfung der SoftwareVersion und der Dati verwendet werden.")]
		public KeyData ReadKey(ComponentType componentType, SoftwareVersion softwareVersion, string key)
		{
			if (softwareVersion == null) {
				throw new ArgumentNullException("softwareVersion");
			}
			
			if (String.IsNullOrEmpty(key)) {
				throw new ArgumentException("key is null or empty");
			}
			
			var keyData = KeyData.ReadFromString(decryptionStrategy.DecryptString(key));
			
			if (keyData.ComponentType != componentType) {
				throw new ArgumentException("invalid componentType for license");
			}
			
			if (!keyDataValidator.Validate(keyData)) {
				throw new ArgumentException("invalid keyData");
			}
			
			// Only the major part is compared, so a license for 3.1 passes for a caller on 3.7 but
			// fails for 4.0.
			if (keyData.SoftwareVersion.Major != softwareVersion.Major) {
				throw new ArgumentException("invalid software version for license");
			}
			
			// The clock is read once, so a key passes when LicenseStart <= now <= LicenseEnd, the
			// exact end instant included.
			var now = DateTime.Now;
			if (keyData.LicenseStart > now) {
				throw new ArgumentException("license not started");
			}
			
			if (keyData.LicenseEnd < now) {
				throw new ArgumentException("license expired");
			}
			
			return keyData;
		}
		
		/// <summary>
		/// Runs the same steps without the version and date checks, so an expired key still returns
		/// its KeyData.
		/// </summary>
		public KeyData ReadKey(ComponentType componentType, string key)
		{
			if (String.IsNullOrEmpty(key)) {
				throw new ArgumentException("key is null or empty");
			}
			
			var keyData = KeyData.ReadFromString(decryptionStrategy.DecryptString(key));
			
			if (keyData.ComponentType != componentType) {
				throw new ArgumentException("invalid componentType for license");
			}
			
			if (!keyDataValidator.Validate(keyData)) {
				throw new ArgumentException("invalid keyData");
			}
			
			return keyData;
		}
	}
}
