/*
 * Object tree that XmlSerializer reads the setup file into. Under the ZenveVikSetupConfiguration
 * root, ComponentsConfiguration holds a server and a web console component, each with a
 * DesiredComponentState and its own settings. The server's service and CM settings reuse the
 * UserConfiguration and DatabaseConfiguration types.
 */
using System.Security;
using System.Xml.Serialization;
using Velvenor.ZenveVik.Management.ZenveVikBA.Util;

namespace Velvenor.ZenveVik.Management.ZenveVikBA.SetupConfiguration
{
    /// <summary>
    /// The settings of an unattended setup, read from the file given with -configfile. Passwords
    /// are stored encrypted, as -encryptstring prints them.
    /// </summary>
    [XmlRoot("ZenveVikSetupConfiguration")]
    public class ZenveVikSetupConfiguration
    {
        public ComponentsConfiguration ComponentsConfiguration { get; set; }
    }

    public class ComponentsConfiguration
    {
        /// <summary>
        /// Either component element may be absent from the file, and then its property stays null.
        /// </summary>
        public ServerComponent ServerComponent { get; set; }

        public WebConsoleComponent WebConsoleComponent { get; set; }
    }

    public class ServerComponent
    {
        public DesiredComponentState DesiredComponentState { get; set; }

        public ServerConfiguration ServerConfiguration { get; set; }
    }

    public class ServerConfiguration
    {
        public string InstallFolder { get; set; }

        public string LicenseKey { get; set; }

        /// <summary>
        /// Ports are plain ints. An element missing from the file leaves the default 0, because
        /// XmlSerializer sets nothing for absent elements, and no range is checked here.
        /// </summary>
        public int MetadataPort { get; set; }

        public int NetTcpPort { get; set; }

        public int HttpPort { get; set; }

        public UserConfiguration ServiceUser { get; set; }

        public DatabaseConfiguration Database { get; set; }

        public string CMWmiHostName { get; set; }

        public UserConfiguration CMWmiUser { get; set; }

        public DatabaseConfiguration CMDatabase { get; set; }
    }

    public class WebConsoleComponent
    {
        public DesiredComponentState DesiredComponentState { get; set; }

        public WebConsoleConfiguration WebConsoleConfiguration { get; set; }
    }

    public class WebConsoleConfiguration
    {
        public string InstallFolder { get; set; }

        public string ZenveVikServerAddress { get; set; }

        public int ZenveVikServerPort { get; set; }
    }

    public class UserConfiguration
    {
        public string UserName { get; set; }

        /// <summary>
        /// The encrypted password.
        /// </summary>
        public string Password { get; set; }

        /// <summary>
        /// The decrypted password, or null when the file holds none.
        /// </summary>
        [XmlIgnore]
        public SecureString SecurePassword
        {
            // An empty or missing Password gives null without calling CryptoHelper; otherwise
            // every read decrypts the stored string again through CryptoHelper.DecryptString, with
            // nothing cached.
            get { return string.IsNullOrEmpty(Password) ? null : CryptoHelper.DecryptString(Password); }
        }
    }

    public class DatabaseConfiguration
    {
        public string DataSource { get; set; }

        public string DbName { get; set; }
    }
}
