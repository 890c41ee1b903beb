/*
 * A wizard page with no logic of its own. Its constructor only loads the markup and sets the given
 * ApplyPageViewModel as the data context for bindings.
 */
using System.Windows.Controls;
using System.Windows.Navigation;
using Velvenor.ZenveVik.Management.ZenveVikBA.Models;
using Velvenor.ZenveVik.Management.ZenveVikBA.ViewModels;

namespace Velvenor.ZenveVik.Management.ZenveVikBA.Views.Pages
{
    /// <summary>
    /// Interaction logic for ApplyPage.xaml
    /// </summary>
    public partial class ApplyPage : PageFunction<WizardResult>
    {
        public ApplyPage(ApplyPageViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
        }
    }
}
