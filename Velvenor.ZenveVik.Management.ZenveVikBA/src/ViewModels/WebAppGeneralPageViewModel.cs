/*
 * Setup page model for the web console. Initialize fills it from the bundle's WebPackage settings.
 * Each property setter stores the value, raises a change notification and then passes the value
 * and the property's name to ValidateProperty.
 */
using System.ComponentModel.DataAnnotations;
using Velvenor.ZenveVik.Management.ZenveVikBA.Models;

namespace Velvenor.ZenveVik.Management.ZenveVikBA.ViewModels
{
    /// <summary>
    /// View model for the web page's install folder and the address and port of the service it calls.
    /// </summary>
    public class WebAppGeneralPageViewModel : ViewModelBase
    {
        #region Private Fields
        private string _installFolder;
        private string _serviceAddress;
        private string _servicePort;
        #endregion Private Fields

        #region Constructors
        //constructor
        public WebAppGeneralPageViewModel()
        {
        }
        #endregion Constructors

        #region Methods

        public override void Initialize(Bundle bundle)
        {
            // The cast throws InvalidCastException when Initialize gets any Bundle that is not a
            // ZenveVikBundle.
            ZenveVikBundle zenveVikBundle = (ZenveVikBundle)bundle;
            InstallFolder = zenveVikBundle.WebPackage.InstallFolder;
            // Empty values default to the service on this computer at its HTTP port 7001, which
            // the web page's client calls.
            ServiceAddress = string.IsNullOrEmpty(zenveVikBundle.WebPackage.ServiceEndpointHost) ? "localhost" : zenveVikBundle.WebPackage.ServiceEndpointHost;
            ServicePort = string.IsNullOrEmpty(zenveVikBundle.WebPackage.ServiceEndpointPort) ? "7001" : zenveVikBundle.WebPackage.ServiceEndpointPort;
        }

        #endregion Methods

        #region Properties

        #region InstallFolder
        /// <summary>
        /// RegularExpressionAttribute requires the whole text to match, so a value must start with
        /// a drive letter, a colon and a backslash. For example, C:\Program Files\Web passes, while
        /// Program Files or \\server\share fails. Empty text is left to Required, because the regex
        /// attribute lets empty values through.
        /// </summary>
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

        #region ServiceAddress
        [Required]
        public string ServiceAddress
        {
            get { return _serviceAddress; }
            set
            {
                _serviceAddress = value;
                OnPropertyChanged(() => ServiceAddress);
                ValidateProperty(value, "ServiceAddress");
            }
        }
        #endregion

        #region ServicePort
        [Required]
        [RegularExpression(@"[1-9]([0-9])*", ErrorMessage = "Enter a valid port number. The default port is 7001.")]
        public string ServicePort
        {
            get { return _servicePort; }
            set
            {
                _servicePort = value;
                OnPropertyChanged(() => ServicePort);
                ValidateProperty(value, "ServicePort");
            }
        }
        #endregion

        #endregion Properties
    }
}
