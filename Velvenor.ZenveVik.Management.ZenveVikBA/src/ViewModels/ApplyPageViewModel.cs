/*
 * View model for the apply page of a setup bundle, showing the progress of each setup and rollback
 * task and the final outcome. Initialize takes the service and web packages from the bundle,
 * copies their setup and rollback tasks into two observable lists, and stores the service install
 * folder. During the run, ChangeSetupTaskStatus moves matching tasks to new states.
 * ChangeBundleState then records the overall result and, on success, shows a success message or
 * error messages based on which packages were selected and how two named service tasks ended.
 * Initialize must run before ChangeBundleState, because that method dereferences both package
 * fields.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Velvenor.ZenveVik.Management.ZenveVikBA.Framework;
using Velvenor.ZenveVik.Management.ZenveVikBA.Models;

namespace Velvenor.ZenveVik.Management.ZenveVikBA.ViewModels
{
    public class ApplyPageViewModel : ViewModelBase
    {

        /// <summary>
        /// Set only in Initialize; ChangeBundleState reads SelectedForInstallation and ID from it.
        /// </summary>
        private ServicePackage servicePackage;

        private WebApplicationPackage webApplicationPackage;

        /// <summary>
        /// Start-up display: only the start message is visible and both commands are enabled.
        /// Progress is Hidden, so it keeps its layout space, while the rollback list and outcome
        /// messages are Collapsed and take no space.
        /// </summary>
        public ApplyPageViewModel()
        {
            _canOpenWebpageCommand = true;
            _canOpenDocumentationPageCommand = true;

            _progressVisibility = Visibility.Hidden;
            _rollbackTasksVisibility = Visibility.Collapsed;
            _successMessageVisibility = Visibility.Collapsed;
            _startServiceErrorMessageVisibility = Visibility.Collapsed;
            _databaseErrorMessageVisibility = Visibility.Collapsed;
            _startMessageVisibility = Visibility.Visible;
            bundleState = SetupTaskState.None;
        }

        public override void Initialize(Bundle bundle)
        {
            // The bundle must be a ZenveVikBundle; any other Bundle makes these casts throw
            // InvalidCastException.
            servicePackage = ((ZenveVikBundle)bundle).ServicePackage;
            webApplicationPackage = ((ZenveVikBundle)bundle).WebPackage;
            // The database tool path is taken to be the service package's install folder.
            DbToolPath = servicePackage.InstallFolder;
            var servicepackageaction = ((ZenveVikBundle)bundle).ServicePackage.Action;
            var webapplicationaction = ((ZenveVikBundle)bundle).WebPackage.Action;

            // Setup space for tasklist
            var tasks = new List<SetupTask>();
            // Service package tasks are added before web package tasks, so they appear first in
            // the bound list; the same order holds for rollback tasks below.
            tasks.AddRange(((ZenveVikBundle)bundle).ServicePackage.GetSetupTasks());
            tasks.AddRange(((ZenveVikBundle)bundle).WebPackage.GetSetupTasks());

            var removetasks = new List<SetupTask>();
            removetasks.AddRange(((ZenveVikBundle)bundle).ServicePackage.GetRollbackTasks());
            removetasks.AddRange(((ZenveVikBundle)bundle).WebPackage.GetRollbackTasks());

            // Assigning through the properties raises PropertyChanged, so bound views pick up the
            // new lists.
            SetupTasks = new ObservableCollection<SetupTask>(tasks);
            RollbackTasks = new ObservableCollection<SetupTask>(removetasks);
        }

        public Visibility ProgressVisibility
        {
            get { return _progressVisibility; }
            set
            {
                _progressVisibility = value;
                OnPropertyChanged(() => ProgressVisibility);
            }
        }

        /// <summary>
        /// Finds tasks in the setup or rollback list whose package and subtask IDs match
        /// case-insensitively, and sets their state. Error and Success are terminal: a task already
        /// in either keeps it. For example, a task in Success that gets an InProgress call stays
        /// Success. Every task, matched or not, is copied into a fresh collection that replaces the
        /// old one, so bindings see a new list even when nothing matched.
        /// </summary>
        public void ChangeSetupTaskStatus(string packageID, string subTaskID, SetupTaskState state, bool isRollback)
        {
            ObservableCollection<SetupTask> tasks;
            if (!isRollback)
            {
                tasks = SetupTasks;
            }
            else
            {
                tasks = RollbackTasks;
                //make sure the rolbacktasks are visible
                if (RollbackTasksVisibility != Visibility.Visible)
                    RollbackTasksVisibility = Visibility.Visible;
            }


            var list = new List<SetupTask>();
            foreach (var task in tasks)
            {
                // Every matching task is updated, not just the first one, if IDs repeat.
                if (task.PackageID.Equals(packageID, StringComparison.InvariantCultureIgnoreCase) &&
                    task.SubTaskID.Equals(subTaskID, StringComparison.InvariantCultureIgnoreCase) &&
                    task.State != SetupTaskState.Error && task.State != SetupTaskState.Success)
                {
                    task.State = state;
                }

                list.Add(task);
            }

            if (!isRollback)
                SetupTasks = new ObservableCollection<SetupTask>(list);
            else
            {
                RollbackTasks = new ObservableCollection<SetupTask>(list);
            }
        }

        /// <summary>
        /// Acts on the setup list only; rollback tasks are left as they are. A task still
        /// InProgress when the bundle finishes is set back to None, so it is shown as not done
        /// rather than running.
        /// </summary>
        private void ResetOpenSetupTaskStatus()
        {
            var list = new List<SetupTask>();
            foreach (SetupTask t in setupTasks)
            {
                if (t.State == SetupTaskState.InProgress)
                {
                    t.State = SetupTaskState.None;
                }

                list.Add(t);
            }

            SetupTasks = new ObservableCollection<SetupTask>(list);
        }

        /// <summary>
        /// The reset runs before the success checks, and this order matters. A service task left
        /// InProgress becomes None first, and the checks below treat None as failed. For example,
        /// if StartServiceCA is still InProgress when Success arrives, it becomes None and the
        /// start-service error message appears.
        /// </summary>
        public void ChangeBundleState(SetupTaskState state)
        {
            BundleState = state;
            if (state == SetupTaskState.Success || state == SetupTaskState.Error)
            {
                ResetOpenSetupTaskStatus();
            }

            if (state == SetupTaskState.Success)
            {
                // The success message depends only on whether the web package was selected, not on
                // how its tasks ended.
                if (webApplicationPackage.SelectedForInstallation)
                {
                    SuccessMessageVisibility = Visibility.Visible;
                }

                if (servicePackage.SelectedForInstallation)
                {
                    // If no task with this subtask ID exists for the service package, st is null
                    // and no database message is shown.
                    SetupTask st =
                        SetupTasks.Where(
                                t =>
                                    t.PackageID.Equals(servicePackage.ID, StringComparison.InvariantCultureIgnoreCase) &&
                                    t.SubTaskID.Equals("UpdateDatabaseCA", StringComparison.InvariantCultureIgnoreCase))
                            .FirstOrDefault();
                    if (st != null)
                    {
                        // None counts as a failure here: the task either never started or was
                        // reset from InProgress above.
                        if (st.State == SetupTaskState.Error || st.State == SetupTaskState.None)
                        {
                            DatabaseErrorMessageVisibility = Visibility.Visible;
                        }
                    }

                    st =
                        SetupTasks.Where(
                                t =>
                                    t.PackageID.Equals(servicePackage.ID, StringComparison.InvariantCultureIgnoreCase) &&
                                    t.SubTaskID.Equals("StartServiceCA", StringComparison.InvariantCultureIgnoreCase))
                            .FirstOrDefault();
                    if (st != null)
                    {
                        if (st.State == SetupTaskState.Error || st.State == SetupTaskState.None)
                        {
                            StartServiceErrorMessageVisibility = Visibility.Visible;
                        }
                    }
                }
            }
        }

        public ObservableCollection<SetupTask> SetupTasks
        {
            get { return setupTasks; }
            set
            {
                setupTasks = value;
                OnPropertyChanged(() => SetupTasks);
            }
        }

        public ObservableCollection<SetupTask> RollbackTasks
        {
            get { return rollbackTasks; }
            set
            {
                rollbackTasks = value;
                OnPropertyChanged(() => RollbackTasks);
            }
        }

        public SetupTaskState BundleState
        {
            get { return bundleState; }
            set
            {
                bundleState = value;
                OnPropertyChanged(() => BundleState);
            }
        }

        /// <summary>
        /// Enable flag for the open-webpage command; the constructor sets it to true.
        /// </summary>
        private bool _canOpenWebpageCommand;

        private RelayCommand _openWebpageCommand;

        /// <summary>
        /// Raises CanExecuteChanged only once the command has been created. Before that there is
        /// nothing bound to notify, and the new command reads the flag when asked.
        /// </summary>
        public bool CanOpenWebpageCommand
        {
            get { return _canOpenWebpageCommand; }
            set
            {
                _canOpenWebpageCommand = value;
                if (_openWebpageCommand != null)
                {
                    _openWebpageCommand.RaiseCanExecuteChanged();
                }
            }
        }

        /// <summary>
        /// Created on first access and reused afterwards, so all bindings share one command
        /// instance.
        /// </summary>
        public ICommand OpenWebpageCommand
        {
            get
            {
                if (_openWebpageCommand == null)
                {
                    _openWebpageCommand = new RelayCommand(param => OpenWebpage("http://localhost/zenveVik"),
                        param => CanOpenWebpageCommand);
                }

                return _openWebpageCommand;
            }
        }

        /// <summary>
        /// Starts a process whose file name is the URL. Any exception from Start goes back to the
        /// command that called it.
        /// </summary>
        private void OpenWebpage(string url)
        {
            var p = new Process { StartInfo = new ProcessStartInfo(url) };
            p.Start();
        }

        private bool _canOpenDocumentationPageCommand;

        private RelayCommand _openDocumentationPageCommand;

        /// <summary>
        /// Same pattern as CanOpenWebpageCommand, for the documentation command.
        /// </summary>
        public bool CanOpenDocumentationPageCommand
        {
            get { return _canOpenDocumentationPageCommand; }
            set
            {
                _canOpenDocumentationPageCommand = value;
                if (_openDocumentationPageCommand != null)
                {
                    _openDocumentationPageCommand.RaiseCanExecuteChanged();
                }
            }
        }

        /// <summary>
        /// Created lazily and reused, like OpenWebpageCommand.
        /// </summary>
        public ICommand OpenDocumentationPageCommand
        {
            get
            {
                if (_openDocumentationPageCommand == null)
                {
                    _openDocumentationPageCommand = new RelayCommand(
                        param => OpenWebpage("http://docs.installer.example/userdevice/installation/install.html"),
                        param => CanOpenDocumentationPageCommand);
                }

                return _openDocumentationPageCommand;
            }
        }

        private Visibility _progressVisibility;

        /// <summary>
        /// Backing list for SetupTasks; the status methods replace it as a whole rather than
        /// changing it in place.
        /// </summary>
        private ObservableCollection<SetupTask> setupTasks;


        /// <summary>
        /// Backing list for RollbackTasks, replaced as a whole the same way.
        /// </summary>
        private ObservableCollection<SetupTask> rollbackTasks;


        /// <summary>
        /// Starts at None in the constructor and is set through BundleState by ChangeBundleState.
        /// </summary>
        private SetupTaskState bundleState;

        public Visibility SuccessMessageVisibility
        {
            get { return _successMessageVisibility; }
            set
            {
                _successMessageVisibility = value;
                OnPropertyChanged(() => SuccessMessageVisibility);
            }
        }

        public Visibility StartServiceErrorMessageVisibility
        {
            get { return _startServiceErrorMessageVisibility; }
            set
            {
                _startServiceErrorMessageVisibility = value;
                OnPropertyChanged(() => StartServiceErrorMessageVisibility);
            }
        }

        public Visibility DatabaseErrorMessageVisibility
        {
            get { return _databaseErrorMessageVisibility; }
            set
            {
                _databaseErrorMessageVisibility = value;
                OnPropertyChanged(() => DatabaseErrorMessageVisibility);
            }
        }

        public Visibility StartMessageVisibility
        {
            get { return _startMessageVisibility; }
            set
            {
                _startMessageVisibility = value;
                OnPropertyChanged(() => StartMessageVisibility);
            }
        }


        /// <summary>
        /// Starts Collapsed and becomes Visible the first time a rollback task status arrives.
        /// </summary>
        public Visibility RollbackTasksVisibility
        {
            get { return _rollbackTasksVisibility; }
            set
            {
                _rollbackTasksVisibility = value;
                OnPropertyChanged(() => RollbackTasksVisibility);
            }
        }

        /// <summary>
        /// Filled from the service package's install folder in Initialize; the setter raises
        /// PropertyChanged for bindings.
        /// </summary>
        public string DbToolPath
        {
            get { return _dbToolPath; }
            set
            {
                _dbToolPath = value;
                OnPropertyChanged(() => DbToolPath);
            }
        }

        private Visibility _successMessageVisibility;

        private Visibility _startServiceErrorMessageVisibility;

        private Visibility _databaseErrorMessageVisibility;

        private Visibility _startMessageVisibility;

        private Visibility _rollbackTasksVisibility;

        private string _dbToolPath;
    }
}
