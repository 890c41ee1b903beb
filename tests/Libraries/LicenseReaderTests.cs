using System;
using System.Security.Cryptography;
using System.Threading;
using Velvenor.ZenveVik.Licensing.Client;
using Velvenor.ZenveVik.Licensing.Common;
using Velvenor.ZenveVik.Management.DataAccess;
using Velvenor.ZenveVik.Tests.DataAccess;
using Xunit;
using LicenseInfo = Velvenor.ZenveVik.Management.Common.Licensing.LicenseInfo;
using LicenseMonitor = Velvenor.ZenveVik.Management.Core.LicenseMonitor;

namespace Velvenor.ZenveVik.Tests.Libraries
{
    /// <summary>
    /// In the Core collection: the licence monitor's scheduler is the process-wide one the Core
    /// tests' servers use.
    /// </summary>
    [Collection("Core")]
    public class LicenseReaderTests
    {
        /// <summary>Hands the key on unchanged, so the tests reach the checks after decryption.</summary>
        private class PlainText : IDecryptionStrategie
        {
            public string DecryptString(string cipherText)
            {
                return cipherText;
            }
        }

        [Fact]
        public void RefusesKeyThatCannotBeDecrypted()
        {
            Assert.ThrowsAny<CryptographicException>(() => LicenseReader.Instance.ReadKey(ComponentType.ManagementServer, Convert.ToBase64String(new byte[32])));
        }

        [Theory]
        // The catalogue holds no definition for the management server.
        [InlineData(ComponentType.ManagementServer, "ManagementServer\tBasic\tp\tc\t20200101000000\t20200101000000\t20991231000000\tCustomer\t1.0\tNumDevices=10", "invalid keyData")]
        // A property the definition of ZenveVikApp 1.x does not name.
        [InlineData(ComponentType.ZenveVikApp, "ZenveVikApp\tStandard\tp\tc\t20200101000000\t20200101000000\t20991231000000\tCustomer\t1.15\tNumDevices=10", "invalid keyData")]
        [InlineData(ComponentType.ManagementServer, "ZenveVikApp\tStandard\tp\tc\t20200101000000\t20200101000000\t20991231000000\tCustomer\t1.15\tNumApps=10", "invalid componentType for license")]
        public void RefusesKeyThatDoesNotValidate(ComponentType componentType, string keyText, string message)
        {
            var definitions = SimpleLicenseDefinitionCollection.Instance;
            var reader = new LicenseReader(definitions, new KeyDataValidator(definitions), new PlainText());

            var ex = Assert.Throws<ArgumentException>(() => reader.ReadKey(componentType, keyText));
            Assert.Equal(message, ex.Message);
        }

        /// <summary>
        /// The trial starts only on a database that has not been used before it.
        /// </summary>
        [Fact]
        public void TrialRefusesDatabaseWithDeviceTypeOlderThanItsNewInstallDate()
        {
            var connectionString = TestDatabase.Create();
            using (var context = new ZenveVikEntities(connectionString))
            {
                context.DeviceType.Add(new DeviceType { Name = "Laptop", CreationTime = DateTime.UtcNow.AddDays(-1) });
                context.SaveChanges();
            }

            // Refused at the start that writes the install date, and at the next one.
            for (int start = 0; start < 2; start++)
            {
                var ex = Assert.Throws<Exception>(() => Management.Core.LicenseReader.ReadLicenseKey("", connectionString));
                Assert.Equal("Invalid data structure found, free version can not be started", ex.Message);
            }
        }

        [Fact]
        public void LicenseInfoTurnsInvalidWhenTheExpiryJobFires()
        {
            var monitor = new LicenseMonitor(new LicenseInfo { LicenseEnd = DateTime.UtcNow.AddDays(-1), IsValid = true });
            var expired = new ManualResetEventSlim();
            monitor.LicenseExpired += (sender, e) => expired.Set();
            monitor.Start();
            try
            {
                Assert.True(expired.Wait(TimeSpan.FromSeconds(30)));
                Assert.False(monitor.GetLicenseInfo().IsValid);
            }
            finally
            {
                monitor.Stop();
            }
        }
    }
}
