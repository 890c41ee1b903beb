/*
 * A wizard page built only from its markup. It takes no view model and sets no data context in
 * code.
 */
using System.Windows.Navigation;
using Velvenor.ZenveVik.Management.ZenveVikBA.Models;

namespace Velvenor.ZenveVik.Management.ZenveVikBA.Views.Pages
{
    /// <summary>
    /// Interaction logic for DetectionProgressPage.xaml
    /// </summary>
    public partial class DetectionProgressPage : PageFunction<WizardResult>
    {
        public DetectionProgressPage()
        {
            InitializeComponent();
        }
    }
}
