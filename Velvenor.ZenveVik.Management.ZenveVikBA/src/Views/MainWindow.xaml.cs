/*
 * Hosts the wizard's pages and keeps the main view model's navigation state updated on the UI
 * thread. The constructor makes the view model the data context, subscribes to its events and
 * shows the initial page. Each Can*Changed handler queues its flag back onto the view model
 * through the dispatcher. RequestNext goes through DoNavigatePage, which navigates and then
 * records the new page and its view model.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Navigation;
using Velvenor.ZenveVik.Management.ZenveVikBA.Models;
using Velvenor.ZenveVik.Management.ZenveVikBA.ViewModels;

namespace Velvenor.ZenveVik.Management.ZenveVikBA.Views
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow
    {
        private MainWindowViewModel _viewModel;

        public MainWindow(MainWindowViewModel viewModel, PageFunction<WizardResult> initPage)
        {
            InitializeComponent();

            this._viewModel = viewModel;

            DataContext = _viewModel;

            _viewModel.RequestNext += _viewModel_RequestNext;

            _viewModel.CanNextChanged += _viewModel_CanNextChanged;
            _viewModel.CanBackChanged += _viewModel_CanBackChanged;
            _viewModel.CanExitChanged += _viewModel_CanExitChanged;

            _viewModel.CanApplyChanged += _viewModel_CanApplyChanged;

            // The initial page is shown with a null page view model, so CurrentPageViewModel
            // starts out null.
            DoNavigatePage(initPage, null);
        }

        private void _viewModel_CanApplyChanged(object sender, bool canApply)
        {
            // BeginInvoke queues the assignment on the UI thread and returns at once, so whichever
            // thread raised the event does not wait.
            Dispatcher.BeginInvoke(new System.Action(() => _viewModel.CanApply = canApply));
        }

        private void _viewModel_CanExitChanged(object sender, bool canExit)
        {
            Dispatcher.BeginInvoke(new System.Action(() => _viewModel.CanExit = canExit));
        }

        private void _viewModel_CanBackChanged(object sender, bool canBack)
        {
            Dispatcher.BeginInvoke(new System.Action(() => _viewModel.CanBack = canBack));
        }

        private void _viewModel_CanNextChanged(object sender, bool canNext)
        {
            Dispatcher.BeginInvoke(new System.Action(() => _viewModel.CanNext = canNext));
        }

        /// <summary>
        /// Matches DoNavigatePage so that Dispatcher.Invoke can call it back with both arguments.
        /// </summary>
        private delegate void NavigatePage(PageFunction<WizardResult> newPage,
                                   ViewModelBase newPageViewModel);

        private void DoNavigatePage(PageFunction<WizardResult> newPage,
                                   ViewModelBase newPageViewModel)
        {
            // Off the UI thread, Invoke reruns this method on the UI thread synchronously, so the
            // caller blocks until navigation finishes.
            if (Dispatcher.CheckAccess())
            {
                NavigationService.Navigate(newPage);
                _viewModel.CurrentPageView = newPage;
                _viewModel.CurrentPageViewModel = newPageViewModel;
            }
            else
            {
                Dispatcher.Invoke(new NavigatePage(DoNavigatePage),
                                   new object[] { newPage, newPageViewModel });
            }
        }

        private void _viewModel_RequestNext(object sender, PageFunction<WizardResult> newPage, ViewModelBase newPageViewModel)
        {
            DoNavigatePage(newPage, newPageViewModel);
        }

        /// <summary>
        /// DragMove throws unless the left button is down, hence the check.
        /// </summary>
        private void WindowTitleBar_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (Mouse.LeftButton == MouseButtonState.Pressed)
                DragMove();
        }
    }
}
