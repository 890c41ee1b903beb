/*
 * View model for the license page. At construction it loads the license text, stored as RTF
 * embedded in the assembly, into a FlowDocument. It also offers an accept command that sets an
 * accepted flag checked by the MustBeTrue validation rule. Initialize does nothing, because this
 * page needs nothing from the bundle.
 */
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using Velvenor.ZenveVik.Management.ZenveVikBA.Framework;
using Velvenor.ZenveVik.Management.ZenveVikBA.Models;

namespace Velvenor.ZenveVik.Management.ZenveVikBA.ViewModels
{
    public class LicenseAgreementPageViewModel : ViewModelBase
    {
        /// <summary>
        /// The document is created before GetLicenseAgreement runs, since that method loads into
        /// the existing _licenseAgreement.
        /// </summary>
        public LicenseAgreementPageViewModel()
        {
            _canAcceptLicense = true;
            _licenseAgreement = new FlowDocument();
            GetLicenseAgreement();
        }

        public override void Initialize(Bundle bundle)
        {
        }


        /// <summary>
        /// The setter passes every new value and the property name to ValidateProperty, so the
        /// MustBeTrue rule is checked on each assignment, including a change back to false.
        /// </summary>
        [MustBeTrue]
        public bool LicenseAgreementAccepted
        {
            get { return _licenseAgreementAccepted; }
            set
            {
                _licenseAgreementAccepted = value;
                ValidateProperty(value, "LicenseAgreementAccepted");
            }
        }

        public void AcceptLicense()
        {
            LicenseAgreementAccepted = true;
        }

        private bool _canAcceptLicense;

        public bool CanAcceptLicense
        {
            get { return _canAcceptLicense; }
            set { _canAcceptLicense = value; }
        }

        private RelayCommand _acceptLicenseCommand;

        /// <summary>
        /// Created on first access; it runs AcceptLicense only while CanAcceptLicense is true.
        /// </summary>
        public ICommand AcceptLicenseCommand
        {
            get
            {
                if (_acceptLicenseCommand == null)
                {
                    _acceptLicenseCommand = new RelayCommand(param => AcceptLicense(),
                        param => CanAcceptLicense);
                }

                return _acceptLicenseCommand;
            }
        }

        private FlowDocument _licenseAgreement;

        private bool _licenseAgreementAccepted;

        public FlowDocument LicenseAgreement
        {
            get { return _licenseAgreement; }
        }

        /// <summary>
        /// Builds a TextRange covering the whole document and loads the RTF stream into it, which
        /// replaces the range's content. The resource name is the manifest name of the embedded
        /// file: the root namespace, the folder, and then the file name.
        /// </summary>
        private void GetLicenseAgreement()
        {
            var assembly = Assembly.GetExecutingAssembly();
            string resourceName = "Velvenor.ZenveVik.Management.ZenveVikBA.Resources.LicenseAgreement.rtf";
            FlowDocument document = _licenseAgreement;
            var flowRange = new TextRange(document.ContentStart, document.ContentEnd);
            using (Stream resouceStream = assembly.GetManifestResourceStream(resourceName))
            {
                // Only the format-name string comes from Windows Forms; TextRange.Load reads the
                // stream as RTF.
                flowRange.Load(resouceStream, System.Windows.Forms.DataFormats.Rtf);
            }
        }
    }
}
