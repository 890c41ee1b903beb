using System.IO;
using System.Linq;
using System.Security;
using Velvenor.ZenveVik.Management.ZenveVikBA.SetupConfiguration;
using Velvenor.ZenveVik.Management.ZenveVikBA.Util;
using Xunit;

namespace Velvenor.ZenveVik.Tests.ZenveVikBA
{
    public class CommandLineTests
    {
        [Fact]
        public void SetupOptionsAreReadFromTheCommandLine()
        {
            var variables = new CommandLineHelper(new[] { "-quiet", "-ConfigFile=\"C:\\setup files\\zenveVik.xml\"", "/encryptstring=ab=c" }).GetConfigurationVariables();

            Assert.Equal(@"C:\setup files\zenveVik.xml", variables["configfile"]);
            Assert.Equal("ab=c", variables["encryptstring"]);
            Assert.False(variables.ContainsKey("quiet"));
        }

        [Fact]
        public void EncryptedStringDecryptsAsConfigurationFilePassword()
        {
            var secret = new SecureString();
            "P@ss=word".ToList().ForEach(secret.AppendChar);
            string encrypted = CryptoHelper.ConvertSecureStringToString(CryptoHelper.EncryptSecureString(secret));
            Assert.NotEqual("P@ss=word", encrypted);

            string path = SetupConfigurationTests.WriteConfiguration("<Password>" + encrypted + "</Password>", "7000");
            try
            {
                var user = ZenveVikSetupConfigurationManager.LoadConfiguration(path).ComponentsConfiguration.ServerComponent.ServerConfiguration.ServiceUser;
                Assert.Equal("P@ss=word", CryptoHelper.ConvertSecureStringToString(user.SecurePassword));
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
