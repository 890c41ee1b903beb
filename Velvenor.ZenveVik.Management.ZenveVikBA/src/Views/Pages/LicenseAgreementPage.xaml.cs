/*
 * A wizard page that takes the given view model as its data context. At construction it copies the
 * view model's license document into the licenseAgreement control.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Velvenor.ZenveVik.Management.ZenveVikBA.Models;
using Velvenor.ZenveVik.Management.ZenveVikBA.ViewModels;

namespace Velvenor.ZenveVik.Management.ZenveVikBA.Views.Pages
{
    /// <summary>
    /// Interaction logic for LicenseAgreementPage.xaml
    /// </summary>
    public partial class LicenseAgreementPage : PageFunction<WizardResult>
    {
        public LicenseAgreementPage(LicenseAgreementPageViewModel viewModel)
        {
            InitializeComponent();

            DataContext = viewModel;

            // This must come after InitializeComponent, because licenseAgreement is created by the
            // markup.
            licenseAgreement.Document = viewModel.LicenseAgreement;
        }
    }
}
