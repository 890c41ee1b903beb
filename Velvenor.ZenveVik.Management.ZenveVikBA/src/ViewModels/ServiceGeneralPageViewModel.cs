/*
 * Holds the general settings for the service install: the install folder, the license key and
 * three port numbers, all kept as strings. Initialize copies them from the bundle's service
 * package and gives empty ports the defaults 8081, 7000 and 7001. Each setter raises its change
 * notice and then passes the new value to ValidateProperty under the property's name, against the
 * DataAnnotations attributes placed on the properties.
 */
using System.ComponentModel.DataAnnotations;
using Velvenor.ZenveVik.Management.ZenveVikBA.Models;

namespace Velvenor.ZenveVik.Management.ZenveVikBA.ViewModels
{
    public class ServiceGeneralPageViewModel : ViewModelBase
    {
        #region Private Fields
        private string _installFolder;
        private string _licenseKey;
        private string _metaDataPort;
        private string _netTcpPort;
        private string _httpPort;
        #endregion Private Fields        

        #region Constructors
        //constructor
        public ServiceGeneralPageViewModel()
        {
        }
        #endregion Constructors

        #region Methods

        public override void Initialize(Bundle bundle)
        {
            // The cast expects a ZenveVikBundle; a bundle of any other type throws
            // InvalidCastException.
            ZenveVikBundle zenveVikBundle = (ZenveVikBundle)bundle;
            InstallFolder = zenveVikBundle.ServicePackage.InstallFolder;
            LicenseKey = zenveVikBundle.ServicePackage.LicenseKey;
            // Null and empty both take the default. Any other text is kept as it is, so a package
            // value such as "abc" is copied and then fails the port pattern.
            MetaDataPort = string.IsNullOrEmpty(zenveVikBundle.ServicePackage.MetaDataPort) ? "8081" : zenveVikBundle.ServicePackage.MetaDataPort;
            NetTcpPort = string.IsNullOrEmpty(zenveVikBundle.ServicePackage.NetTcpPort) ? "7000" : zenveVikBundle.ServicePackage.NetTcpPort;
            HttpPort = string.IsNullOrEmpty(zenveVikBundle.ServicePackage.HttpPort) ? "7001" : zenveVikBundle.ServicePackage.HttpPort;                
        }

        #endregion Methods

        #region Properties

        #region InstallFolder
        [Required]
        [RegularExpression(@"([A-Z]|[a-z])\:\\([A-Za-z-_0-9.()\[\]{}&%\@\+= ]*\\{0,1})*", ErrorMessage = "Enter a valid path")]
        public string InstallFolder
        {
            get { return _installFolder; }
            set
            {
                _installFolder = value;
                OnPropertyChanged(() => InstallFolder);
                ValidateProperty(value, "InstallFolder");
            }
        }
        #endregion


        #region LicenseKey
        /// <summary>
        /// Carries no validation attribute, unlike the other settings on this page, and has no
        /// default in Initialize.
        /// </summary>
        public string LicenseKey
        {
            get { return _licenseKey; }
            set
            {
                _licenseKey = value;                
                OnPropertyChanged(() => LicenseKey);
                ValidateProperty(value, "LicenseKey");
            }
        }

        #endregion

        #region MetaDataPort

        [Required]
        [RegularExpression(@"[1-9]([0-9])*", ErrorMessage = "Enter a valid port number. The default port is 8081.")]
        public string MetaDataPort
        {
            get { return _metaDataPort; }
            set
            {
                _metaDataPort = value;
                OnPropertyChanged(() => MetaDataPort);
                ValidateProperty(value, "MetaDataPort");
            }
        }
        #endregion

        #region NetTcpPort

        [Required]
        [RegularExpression(@"[1-9]([0-9])*", ErrorMessage = "Enter a valid port number. The default port is 7000.")]
        public string NetTcpPort
        {
            get { return _netTcpPort; }
            set
            {
                _netTcpPort = value;
                OnPropertyChanged(() => NetTcpPort);
                ValidateProperty(value, "NetTcpPort");
            }
        }

        #endregion
        #region HttpPort

        [Required]
        [RegularExpression(@"[1-9]([0-9])*", ErrorMessage = "Enter a valid port number. The default port is 7001.")]
        public string HttpPort
        {
            get { return _httpPort; }
            set
            {
                _httpPort = value;
                OnPropertyChanged(() => HttpPort);
                ValidateProperty(value, "HttpPort");
            }
        }
        #endregion

        #endregion Properties
    }
}
