using Velvenor.ZenveVik.Licensing.Common;

namespace Velvenor.ZenveVik.Licensing.Client
{
	/// <summary>
	/// Both overloads return the decrypted key data or throw; neither returns null for a rejected
	/// key.
	/// </summary>
	public interface ILicenseReader
	{
		/// <summary>
		/// Diese Ausprägung von ReadKey ist veraltet, neu soll die Variante ohne Prüfung
		/// der SoftwareVersion und der Dati verwendet werden.
		/// </summary>
		[System.Obsolete("Diese Ausprägung von ReadKey ist veraltet, neu soll die Variante ohne Prüfung der SoftwareVersion und der Dati verwendet werden.")]
		KeyData ReadKey(ComponentType componentType, SoftwareVersion softwareVersion, string key);
		
		/// <summary>
		/// Checks only component type and validity, with no version or date limits.
		/// </summary>
		KeyData ReadKey(ComponentType componentType, string key);
	}
}
