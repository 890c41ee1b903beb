/*
 * A wizard page bound to its view model. When the view model raises CanValidateDbChanged, the page
 * writes the new flag back into the view model's CanValidateDb property on the UI thread.
 * MainWindow uses the same pattern for its navigation flags.
 */
using System.Windows.Controls;
using System.Windows.Navigation;
using Velvenor.ZenveVik.Management.ZenveVikBA.Models;
using Velvenor.ZenveVik.Management.ZenveVikBA.ViewModels;

namespace Velvenor.ZenveVik.Management.ZenveVikBA.Views.Pages
{
    /// <summary>
    /// Interaction logic for ServiceConfigPage.xaml
    /// </summary>
    public partial class ServiceConfigPage : PageFunction<WizardResult>
    {
        private ServiceConfigPageViewModel viewModel;
        public ServiceConfigPage(ServiceConfigPageViewModel viewModel)
        {
            InitializeComponent();
            this.viewModel = viewModel;
            this.viewModel.CanValidateDbChanged +=
                viewModel_CanValidateDbChanged;

            DataContext = this.viewModel;
        }

        private void viewModel_CanValidateDbChanged(object sender, bool canValidateDbChanged)
        {
            // BeginInvoke queues the assignment and does not block the thread that raised the
            // event.
            this.Dispatcher.BeginInvoke(new System.Action(() =>
                viewModel.CanValidateDb = canValidateDbChanged));
        }
    }
}
