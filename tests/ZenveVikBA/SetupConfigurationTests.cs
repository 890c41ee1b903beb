/*
 * Writes setup configuration XML to a temporary file, loads it through
 * ZenveVikSetupConfigurationManager and checks the parsed components. WriteConfiguration takes the
 * password element and the NetTcpPort text as raw strings, so a test can leave the password out or
 * put a non-number into the port. Each test deletes its file in a finally block, and the last one
 * checks that a password encrypted with CryptoHelper reads back from the file as the same text.
 */
using System;
using System.IO;
using System.Linq;
using System.Security;
using Velvenor.ZenveVik.Management.ZenveVikBA.SetupConfiguration;
using Velvenor.ZenveVik.Management.ZenveVikBA.Util;
using Xunit;

namespace Velvenor.ZenveVik.Tests.ZenveVikBA
{
    public class SetupConfigurationTests
    {
        /// <summary>
        /// Both arguments are pasted into the XML unescaped, so each must be plain text or a
        /// well-formed fragment.
        /// </summary>
        private static string WriteConfiguration(string servicePassword, string netTcpPort)
        {
            // GetTempFileName creates an empty file with a unique name; the calling test owns it
            // and deletes it.
            string path = Path.GetTempFileName();
            File.WriteAllText(path, @"<?xml version=""1.0"" encoding=""utf-8""?>
<ZenveVikSetupConfiguration>
  <ComponentsConfiguration>
    <ServerComponent>
      <DesiredComponentState>Absent</DesiredComponentState>
      <ServerConfiguration>
        <InstallFolder>C:\Program Files\Velvenor\zenveVik Manager Service</InstallFolder>
        <MetadataPort>8081</MetadataPort>
        <NetTcpPort>" + netTcpPort + @"</NetTcpPort>
        <HttpPort>7001</HttpPort>
        <ServiceUser><UserName>DOMAIN\svc</UserName>" + servicePassword + @"</ServiceUser>
        <Database><DataSource>127.0.0.1</DataSource><DbName>ZenveVik_ABC</DbName></Database>
      </ServerConfiguration>
    </ServerComponent>
    <WebConsoleComponent>
      <DesiredComponentState>Present</DesiredComponentState>
      <WebConsoleConfiguration><ZenveVikServerAddress>127.0.0.1</ZenveVikServerAddress><ZenveVikServerPort>7001</ZenveVikServerPort></WebConsoleConfiguration>
    </WebConsoleComponent>
  </ComponentsConfiguration>
</ZenveVikSetupConfiguration>");
            return path;
        }

        [Fact]
        public void ConfigurationFileIsLoaded()
        {
            // An empty password string leaves ServiceUser with a user name element only.
            string path = WriteConfiguration("", "7000");
            try
            {
                var components = ZenveVikSetupConfigurationManager.LoadConfiguration(path).ComponentsConfiguration;

                Assert.Equal(DesiredComponentState.Absent, components.ServerComponent.DesiredComponentState);
                // The port text 7000 is read back as the number 7000.
                Assert.Equal(7000, components.ServerComponent.ServerConfiguration.NetTcpPort);
                Assert.Equal("ZenveVik_ABC", components.ServerComponent.ServerConfiguration.Database.DbName);
                // With no Password element the secure password stays null rather than becoming an
                // empty string.
                Assert.Null(components.ServerComponent.ServerConfiguration.ServiceUser.SecurePassword);
                Assert.Equal(DesiredComponentState.Present, components.WebConsoleComponent.DesiredComponentState);
                Assert.Equal(7001, components.WebConsoleComponent.WebConsoleConfiguration.ZenveVikServerPort);
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void BrokenConfigurationFileIsRefused()
        {
            string path = WriteConfiguration("", "seven");
            try
            {
                // The text seven cannot be read as the integer port, and the load throws
                // InvalidOperationException instead of returning a configuration.
                Assert.Throws<InvalidOperationException>(() => ZenveVikSetupConfigurationManager.LoadConfiguration(path));
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void EncryptedStringDecryptsAsConfigurationFilePassword()
        {
            // The characters are appended one at a time because SecureString has no constructor
            // that takes a string.
            var secret = new SecureString();
            "P@ss=word".ToList().ForEach(secret.AppendChar);
            // Encrypting and converting to plain text gives the form written into the file, which
            // must differ from the password itself.
            string encrypted = CryptoHelper.ConvertSecureStringToString(CryptoHelper.EncryptSecureString(secret));
            Assert.NotEqual("P@ss=word", encrypted);

            string path = WriteConfiguration("<Password>" + encrypted + "</Password>", "7000");
            try
            {
                var user = ZenveVikSetupConfigurationManager.LoadConfiguration(path).ComponentsConfiguration.ServerComponent.ServerConfiguration.ServiceUser;
                // The loader decrypts the Password element into SecurePassword, so reading it back
                // as text yields the original password.
                Assert.Equal("P@ss=word", CryptoHelper.ConvertSecureStringToString(user.SecurePassword));
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
