/*
 * A wizard page whose constructor only loads its markup and sets the given
 * ServiceGeneralPageViewModel as the data context. It has no logic of its own.
 */
using System.Windows.Navigation;
using Velvenor.ZenveVik.Management.ZenveVikBA.Models;
using Velvenor.ZenveVik.Management.ZenveVikBA.ViewModels;

namespace Velvenor.ZenveVik.Management.ZenveVikBA.Views.Pages
{
    /// <summary>
    /// Interaction logic for ServiceGeneralPage.xaml
    /// </summary>
    public partial class ServiceGeneralPage : PageFunction<WizardResult>
    {
        public ServiceGeneralPage(ServiceGeneralPageViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
        }
    }
}
