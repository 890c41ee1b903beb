using System;
using System.Security.Cryptography;
using Velvenor.ZenveVik.Licensing.Client;
using Velvenor.ZenveVik.Licensing.Common;
using Xunit;

namespace Velvenor.ZenveVik.Tests.Libraries
{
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
    }
}
