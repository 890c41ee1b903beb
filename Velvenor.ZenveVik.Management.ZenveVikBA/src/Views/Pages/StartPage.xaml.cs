/*
 * A wizard page with no logic of its own. It loads its markup and binds to the given
 * StartPageViewModel by making it the data context.
 */
using System.Windows.Controls;
using System.Windows.Navigation;
using Velvenor.ZenveVik.Management.ZenveVikBA.Models;
using Velvenor.ZenveVik.Management.ZenveVikBA.ViewModels;

namespace Velvenor.ZenveVik.Management.ZenveVikBA.Views.Pages
{
    /// <summary>
    /// Interaction logic for StartPage.xaml
    /// </summary>
    public partial class StartPage : PageFunction<WizardResult>
    {
        public StartPage(StartPageViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
        }
    }
}
