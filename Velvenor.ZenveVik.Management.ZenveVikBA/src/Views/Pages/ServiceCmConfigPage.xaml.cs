/*
 * A wizard page bound to its view model. It empties the cmWmiPassword field each time the view
 * model raises ResetCmWmiForm.
 */
using System.Windows.Controls;
using System.Windows.Navigation;
using Velvenor.ZenveVik.Management.ZenveVikBA.Models;
using Velvenor.ZenveVik.Management.ZenveVikBA.ViewModels;

namespace Velvenor.ZenveVik.Management.ZenveVikBA.Views.Pages
{
    /// <summary>
    /// Interaction logic for ServiceCmConfigPage.xaml
    /// </summary>
    public partial class ServiceCmConfigPage : PageFunction<WizardResult>
    {
        public ServiceCmConfigPage(ServiceCmConfigPageViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
            viewModel.ResetCmWmiForm += viewModel_ResetCmWmiForm;
        }

        private void viewModel_ResetCmWmiForm(object sender)
        {
            // The sender is ignored, so every raise of the event clears the field.
            cmWmiPassword.Password = "";
        }
    }
}
