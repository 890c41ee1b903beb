/*
 * A wizard page whose only work is loading its markup and setting the given
 * WebAppGeneralPageViewModel as the data context for its bindings.
 */
using System.Windows.Navigation;
using Velvenor.ZenveVik.Management.ZenveVikBA.Models;
using Velvenor.ZenveVik.Management.ZenveVikBA.ViewModels;

namespace Velvenor.ZenveVik.Management.ZenveVikBA.Views.Pages
{
    /// <summary>
    /// Interaction logic for WebAppGeneralPage.xaml
    /// </summary>
    public partial class WebAppGeneralPage : PageFunction<WizardResult>
    {
        public WebAppGeneralPage(WebAppGeneralPageViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
        }
    }
}
