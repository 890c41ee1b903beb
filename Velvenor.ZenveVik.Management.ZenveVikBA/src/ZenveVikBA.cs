using System;
using System.ComponentModel;
using System.Linq;
using System.Security;
using System.Windows;
using System.Xml.Linq;
using System.IO;
using System.Reflection;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using Velvenor.ZenveVik.Management.ZenveVikBA.Models;
using Velvenor.ZenveVik.Management.ZenveVikBA.Views;
using Velvenor.ZenveVik.Management.ZenveVikBA.Views.Pages;
using Velvenor.ZenveVik.Management.ZenveVikBA.ViewModels;
using Velvenor.ZenveVik.Management.ZenveVikBA.SetupConfiguration;
using Velvenor.ZenveVik.Management.ZenveVikBA.Util;

namespace Velvenor.ZenveVik.Management.ZenveVikBA
{
    /// <summary>
    /// ZenveVik bootstrapper application
    /// </summary>
    public class ZenveVikBA : BootstrapperApplication
    {

        #region Private Variables

        // The bootstrapper exit code. If no error will be 0, otherwise it will return a specific error code.
        private int _exitCode;

        // Indicates if no UI will be shown and the setup will be processed unattended
        bool silentMode;

        // Reference to the main window
        private MainWindow _window;

        // View model of the main window
        private MainWindowViewModel _viewModel;

        // Bootstrapper state
        private Bundle _bundle;

        // Selected installer action 
        LaunchAction setupAction;

        // Reference to an optionally provided configuration file
        ZenveVikSetupConfiguration configurationFile;

        // Command-line helper
        ICommandLineHelper commandLineHelper;

        // Bundle manifest
        XNamespace ManifestNamespace = "http://schemas.microsoft.com/wix/2010/BootstrapperApplicationData";

        #endregion

        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        public ZenveVikBA()
        {
            _exitCode = 0;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Starting point of the bootstrapper
        /// </summary>
        protected override void Run()
        {
            // Reset to prevent exception if uninstall -silent -configfile is used.
            configurationFile = null;

            // Determine what was requested from bootstrapper
            setupAction = this.Command.Action;

            // Get command-line variables
            commandLineHelper = new CommandLineHelper(this);

            // Help only shows the text when a UI may be shown; in quiet mode it quits straight
            // away with exit code 0.
            if (this.setupAction == LaunchAction.Help)
            {
                if (this.Command.Display == Display.Full || this.Command.Display == Display.Passive)
                {
                    MessageBox.Show(@"
Command line parameters:

-q, -quiet, -s, -silent
Silent execution (no UI, use -configfile to pass configuration parameters).

-configfile=<ConfigFilePath>
Configuration file path (use in combination with silent parameter to execute silent with configuration parameters).

-encryptstring=<StringToEncrypt>
Since all passwords used in the configuration file must be enrypted, use this parameter to create an encrypted password string.

-uninstall
Uninstall
", "Help", MessageBoxButton.OK, MessageBoxImage.Information, MessageBoxResult.OK);

                    // Engine.Quit is requested here, and the dispatcher loop started at the end of
                    // Run keeps running until the engine shuts the process down.
                    this.Exit();
                }
                else
                {
                    this.Exit();
                }
            }
            else if (this.setupAction == LaunchAction.Uninstall || this.setupAction == LaunchAction.Install || this.setupAction == LaunchAction.Modify)
            {
                // Exit status flag
                bool exitApplication = false;

                // Get command-line variables
                var commandLineVariables = commandLineHelper.GetConfigurationVariables();

                // If a configuration file was provided as a command line parameter (unattended scenario), 
                // try to parse the variables and provide them to the application
                if (commandLineVariables.ContainsKey("configfile"))
                {
                    // The configuration file takes precedence, so encryptstring is ignored when
                    // both parameters are given.
                    string configFileName = commandLineVariables["configfile"];

                    if (!File.Exists(configFileName))
                    {
                        exitApplication = true;
                        // A missing or unreadable configuration file gives exit code -1 with no
                        // UI; the reason is only written to the engine log.
                        _exitCode = -1;

                        this.Engine.Log(LogLevel.Error, "Configuration file not found.");
                    }
                    else
                    {
                        try
                        {
                            configurationFile = ZenveVikSetupConfigurationManager.LoadConfiguration(configFileName);
                        }
                        catch (Exception ex)
                        {
                            exitApplication = true;
                            _exitCode = -1;

                            this.Engine.Log(LogLevel.Error, string.Format("Failed to read configuration file. {0}", ex.Message));
                        }
                    }
                }
                else if (commandLineVariables.ContainsKey("encryptstring"))
                {
                    // Encrypting a string is a task of its own: the result is shown and the setup
                    // then quits without detecting or installing anything.
                    exitApplication = true;

                    string stringToEncrypt = commandLineVariables["encryptstring"];

                    using (SecureString secString = new SecureString())
                    {
                        // Each character is copied into the SecureString because the encryption
                        // helper takes only a SecureString.
                        stringToEncrypt.ToCharArray().ToList().ForEach(x => { secString.AppendChar(x); });

                        using (SecureString encryptedSecureString = CryptoHelper.EncryptSecureString(secString))
                        {
                            MessageBox.Show(CryptoHelper.ConvertSecureStringToString(encryptedSecureString),"Copy string with Ctrl+C");
                        }
                    }
                }

                // If flag is false, builds the example Bundle object that contains the properties required for chaining
                if (!exitApplication)
                {
                    // Fetch Bundle manifest
                    _bundle = new ZenveVikBundle(BundleData);
                    ((ZenveVikBundle)_bundle).GetVariableValues(this.Engine);

                    // Define view model object
                    _viewModel = new MainWindowViewModel();
                    // ToString(4) always prints all four version parts, for example 2.1.0.15.
                    _viewModel.WindowName = _bundle.DisplayName + " " + _bundle.Version.ToString(4) + " Setup";
                    _viewModel.RequestExit += new MainWindowViewModel.RequestExitEventHandler(_viewModel_RequestExit);
                    _viewModel.RequestPlan += new MainWindowViewModel.RequestPlanEventHandler(_viewModel_RequestPlan);
                    _viewModel.RequestApply += new MainWindowViewModel.RequestApplyEventHandler(_viewModel_RequestApply);
                    _viewModel.BeforeNext += new MainWindowViewModel.BeforeNextEventHandler(_viewModel_BeforeNext);
                    _viewModel.RequestNext += new MainWindowViewModel.RequestNextEventHandler(_viewModel_RequestNext);

                    // Full and Passive both get the window; any other display mode runs silently
                    // with no UI.
                    if (this.Command.Display == Display.Full || this.Command.Display == Display.Passive)
                    {
                        _window = new MainWindow(_viewModel, new DetectionProgressPage());
                        _window.Closed += new EventHandler(_window_Closed);
                        _window.Show();
                    }
                    else
                    {
                        silentMode = true;
                    }

                    // Detection is started after the window is shown, so the progress page is
                    // visible while the engine detects.
                    this.Detect();
                }
                else
                {
                    this.Exit();
                }
            }
            else
            {
                // Any other launch action, such as repair or layout, is refused with exit code -1.
                _exitCode = -1;
                this.Exit();
            }

            // Run must keep the dispatcher loop alive, because the engine callbacks and the WPF
            // window depend on it; it blocks until the process ends.
            System.Windows.Threading.Dispatcher.Run();
        }

        /// <summary>
        /// Copies the configuration file values into the bundle packages. Any missing section in
        /// the file raises a null reference, which DetectComplete catches and reports as a
        /// configuration error.
        /// </summary>
        private void ApplyConfigurationFile()
        {
            // The server action is set before the install or update check below, because that
            // check reads the new action.
            PackageAction serverAction = ConvertDesiredComponentState(configurationFile.ComponentsConfiguration.ServerComponent.DesiredComponentState);
            ((ZenveVikBundle)_bundle).ServicePackage.Action = serverAction;

            PackageAction webAction = ConvertDesiredComponentState(configurationFile.ComponentsConfiguration.WebConsoleComponent.DesiredComponentState);
            ((ZenveVikBundle)_bundle).WebPackage.Action = webAction;

            if (((ZenveVikBundle)_bundle).ServicePackage.Action == PackageAction.Install || ((ZenveVikBundle)_bundle).ServicePackage.Action == PackageAction.Update)
            {
                ((ZenveVikBundle)_bundle).ServicePackage.InstallFolder = configurationFile.ComponentsConfiguration.ServerComponent.ServerConfiguration.InstallFolder;

                ((ZenveVikBundle)_bundle).ServicePackage.LicenseKey = configurationFile.ComponentsConfiguration.ServerComponent.ServerConfiguration.LicenseKey;

                ((ZenveVikBundle)_bundle).ServicePackage.MetaDataPort = configurationFile.ComponentsConfiguration.ServerComponent.ServerConfiguration.MetadataPort.ToString();
                ((ZenveVikBundle)_bundle).ServicePackage.NetTcpPort = configurationFile.ComponentsConfiguration.ServerComponent.ServerConfiguration.NetTcpPort.ToString();
                ((ZenveVikBundle)_bundle).ServicePackage.HttpPort = configurationFile.ComponentsConfiguration.ServerComponent.ServerConfiguration.HttpPort.ToString();

                ((ZenveVikBundle)_bundle).ServicePackage.SvcUserName = configurationFile.ComponentsConfiguration.ServerComponent.ServerConfiguration.ServiceUser.UserName;
                // The password is only overwritten when the file holds one, so a missing password
                // keeps the value already on the package.
                if (configurationFile.ComponentsConfiguration.ServerComponent.ServerConfiguration.ServiceUser.SecurePassword != null)
                {
                    ((ZenveVikBundle)_bundle).ServicePackage.SvcPassword = CryptoHelper.ConvertSecureStringToString(configurationFile.ComponentsConfiguration.ServerComponent.ServerConfiguration.ServiceUser.SecurePassword);
                }

                ((ZenveVikBundle)_bundle).ServicePackage.ZenveVikDbServerName = configurationFile.ComponentsConfiguration.ServerComponent.ServerConfiguration.Database.DataSource;
                ((ZenveVikBundle)_bundle).ServicePackage.ZenveVikDbName = configurationFile.ComponentsConfiguration.ServerComponent.ServerConfiguration.Database.DbName;

                ((ZenveVikBundle)_bundle).ServicePackage.CMWmiHostName = configurationFile.ComponentsConfiguration.ServerComponent.ServerConfiguration.CMWmiHostName;

                ((ZenveVikBundle)_bundle).ServicePackage.CMWmiUserName = configurationFile.ComponentsConfiguration.ServerComponent.ServerConfiguration.CMWmiUser.UserName;
                if (configurationFile.ComponentsConfiguration.ServerComponent.ServerConfiguration.CMWmiUser.SecurePassword != null)
                {
                    ((ZenveVikBundle)_bundle).ServicePackage.CMWmiPassword = CryptoHelper.ConvertSecureStringToString(configurationFile.ComponentsConfiguration.ServerComponent.ServerConfiguration.CMWmiUser.SecurePassword);
                }

                ((ZenveVikBundle)_bundle).ServicePackage.CmDbServerName = configurationFile.ComponentsConfiguration.ServerComponent.ServerConfiguration.CMDatabase.DataSource;
                ((ZenveVikBundle)_bundle).ServicePackage.CmDbName = configurationFile.ComponentsConfiguration.ServerComponent.ServerConfiguration.CMDatabase.DbName;
            }

            if (((ZenveVikBundle)_bundle).WebPackage.Action == PackageAction.Install || ((ZenveVikBundle)_bundle).WebPackage.Action == PackageAction.Update)
            {
                ((ZenveVikBundle)_bundle).WebPackage.InstallFolder = configurationFile.ComponentsConfiguration.WebConsoleComponent.WebConsoleConfiguration.InstallFolder;

                ((ZenveVikBundle)_bundle).WebPackage.ServiceEndpointHost = configurationFile.ComponentsConfiguration.WebConsoleComponent.WebConsoleConfiguration.ZenveVikServerAddress;
                ((ZenveVikBundle)_bundle).WebPackage.ServiceEndpointPort = configurationFile.ComponentsConfiguration.WebConsoleComponent.WebConsoleConfiguration.ZenveVikServerPort.ToString();
            }
        }

        /// <summary>
        /// Present maps to Install and Absent to Uninstall; with Unknown, the install settings in
        /// ApplyConfigurationFile are not copied.
        /// </summary>
        private PackageAction ConvertDesiredComponentState(DesiredComponentState componentAction)
        {
            switch (componentAction)
            {
                case DesiredComponentState.Present:
                    return PackageAction.Install;

                case DesiredComponentState.Absent:
                    return PackageAction.Uninstall;

                case DesiredComponentState.Unknown:
                    return PackageAction.Unknown;

                default:
                    return PackageAction.Unknown;
            }
        }

        // Displays an error dialog with the specified title and message (used in place of the ErrorDetails string property for the stock UX)
        private void ShowErrorDialog(string errorTitle, string errorMessage)
        {
            MessageBox.Show(errorMessage, errorTitle, MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
        }

        // Displays an error dialog with the specified title (used in place of the ErrorDetails string property for the stock UX)
        private void ShowErrorDialog(string errorTitle)
        {
            // The exit code is treated as a Win32 error number, so the dialog shows the system
            // text for it.
            Win32Exception ex = new Win32Exception(_exitCode);

            ShowErrorDialog(errorTitle, ex.Message);
        }

        // The view model will need to know our Bundle manifest values for independent installation of the prerequisites
        private void _viewModel_RequestNext(object sender, System.Windows.Navigation.PageFunction<WizardResult> newPage, ViewModelBase newPageViewModel)
        {
            // Set Bundle info
            if (newPageViewModel != null)
            {
                // Each new page view model receives the bundle, so it can read the detected state
                // and the values gathered so far.
                newPageViewModel.Initialize(_bundle);
            }
        }

        // If the wizard allows someone to click 'next', this is called to let us know they did so
        private void _viewModel_BeforeNext(object sender)
        {
            // Values are copied from whichever page is being left, so each page writes only its
            // own fields into the bundle.
            if (_viewModel.CurrentPageViewModel is StartPageViewModel)
            {
                ((ZenveVikBundle)_bundle).ServicePackage.Action = ((StartPageViewModel)_viewModel.CurrentPageViewModel).ServicePackageAction;
                ((ZenveVikBundle)_bundle).WebPackage.Action = ((StartPageViewModel)_viewModel.CurrentPageViewModel).WebPackageAction;
            }
            else if (_viewModel.CurrentPageViewModel is WebAppGeneralPageViewModel)
            {
                ((ZenveVikBundle)_bundle).WebPackage.InstallFolder = ((WebAppGeneralPageViewModel)_viewModel.CurrentPageViewModel).InstallFolder;

                ((ZenveVikBundle)_bundle).WebPackage.ServiceEndpointHost = ((WebAppGeneralPageViewModel)_viewModel.CurrentPageViewModel).ServiceAddress;
                ((ZenveVikBundle)_bundle).WebPackage.ServiceEndpointPort = ((WebAppGeneralPageViewModel)_viewModel.CurrentPageViewModel).ServicePort;
            }
            else if (_viewModel.CurrentPageViewModel is ServiceGeneralPageViewModel)
            {
                ((ZenveVikBundle)_bundle).ServicePackage.InstallFolder = ((ServiceGeneralPageViewModel)_viewModel.CurrentPageViewModel).InstallFolder;

                ((ZenveVikBundle)_bundle).ServicePackage.LicenseKey = ((ServiceGeneralPageViewModel)_viewModel.CurrentPageViewModel).LicenseKey;

                ((ZenveVikBundle)_bundle).ServicePackage.MetaDataPort = ((ServiceGeneralPageViewModel)_viewModel.CurrentPageViewModel).MetaDataPort;
                ((ZenveVikBundle)_bundle).ServicePackage.NetTcpPort = ((ServiceGeneralPageViewModel)_viewModel.CurrentPageViewModel).NetTcpPort;
                ((ZenveVikBundle)_bundle).ServicePackage.HttpPort = ((ServiceGeneralPageViewModel)_viewModel.CurrentPageViewModel).HttpPort;
            }
            else if (_viewModel.CurrentPageViewModel is ServiceConfigPageViewModel)
            {
                ((ZenveVikBundle)_bundle).ServicePackage.SvcUserName = ((ServiceConfigPageViewModel)_viewModel.CurrentPageViewModel).ServiceUser;
                ((ZenveVikBundle)_bundle).ServicePackage.SvcPassword = _viewModel.GetServicePassword();

                ((ZenveVikBundle)_bundle).ServicePackage.ZenveVikDbServerName = ((ServiceConfigPageViewModel)_viewModel.CurrentPageViewModel).DbServer;
                ((ZenveVikBundle)_bundle).ServicePackage.ZenveVikDbName = ((ServiceConfigPageViewModel)_viewModel.CurrentPageViewModel).DbName;

                ((ZenveVikBundle)_bundle).ServicePackage.DbTaskIsUpdate = ((ServiceConfigPageViewModel)_viewModel.CurrentPageViewModel).DbTaskIsUpdate;
            }
            else if (_viewModel.CurrentPageViewModel is ServiceCmConfigPageViewModel)
            {
                ((ZenveVikBundle)_bundle).ServicePackage.CMWmiHostName = ((ServiceCmConfigPageViewModel)_viewModel.CurrentPageViewModel).CmWmiHostName;
                ((ZenveVikBundle)_bundle).ServicePackage.CMWmiUserName = ((ServiceCmConfigPageViewModel)_viewModel.CurrentPageViewModel).CmWmiUserName;
                ((ZenveVikBundle)_bundle).ServicePackage.CMWmiPassword = _viewModel.GetCmWmiPassword();

                ((ZenveVikBundle)_bundle).ServicePackage.CmDbServerName = ((ServiceCmConfigPageViewModel)_viewModel.CurrentPageViewModel).CmDbServer;
                ((ZenveVikBundle)_bundle).ServicePackage.CmDbName = ((ServiceCmConfigPageViewModel)_viewModel.CurrentPageViewModel).CmDbName;
            }
        }

        // If the wizard allows someone to click the 'apply/install' button this is called
        private void _viewModel_RequestApply(object sender)
        {
            Apply();
        }

        // If the wizard allows someone to click the 'plan' button this is called
        private void _viewModel_RequestPlan(object sender)
        {
            Plan();
        }

        /// <summary>
        /// Fetches the bundle manifest file
        /// </summary>
        public XElement BundleData
        {
            get
            {
                // The manifest is read from the folder holding this assembly, and the file is read
                // again on each access.
                using (StreamReader sr = new StreamReader(Path.Combine(Path.GetDirectoryName(GetType().Assembly.Location), "BootstrapperApplicationData.xml")))
                {
                    return XDocument.Parse(sr.ReadToEnd()).Element(ManifestNamespace + "BootstrapperApplicationData");
                }
            }
        }

        // User has clicked 'X' on the main window
        private void _window_Closed(object sender, EventArgs e)
        {
            Exit();
        }

        // View model has requested we quit the application
        private void _viewModel_RequestExit(object sender)
        {
            _window.Close();
        }

        // Called when we're ready to close
        private void Exit()
        {
            this.Engine.Quit(_exitCode);
        }

        // Get a user-defined variable from the bootstrapper engine
        private string GetStringVariableValue(string name)
        {
            if (this.Engine.StringVariables.Contains(name))
                return this.Engine.StringVariables[name];

            return null;
        }

        // Do all our detection work
        private void Detect()
        {
            // Attach to prerequisite detection events
            this.DetectRelatedBundle += new EventHandler<DetectRelatedBundleEventArgs>(ZenveVikBA_DetectRelatedBundle);
            this.DetectPackageComplete += new EventHandler<DetectPackageCompleteEventArgs>(ZenveVikBA_DetectPackageComplete);
            this.DetectRelatedMsiPackage += new EventHandler<DetectRelatedMsiPackageEventArgs>(ZenveVikBA_DetectRelatedMsiPackage);
            this.DetectComplete += new EventHandler<DetectCompleteEventArgs>(ZenveVikBA_DetectComplete);

            // Start the detection process
            this.Engine.Detect();
        }

        // Detect related MSI packages
        private void ZenveVikBA_DetectRelatedMsiPackage(object sender, DetectRelatedMsiPackageEventArgs e)
        {
            // Packages not listed in the manifest are ignored.
            Package package = _bundle.Packages.FirstOrDefault(pkg => pkg.ID == e.PackageId);
            if (package != null)
            {
                package.InstalledProductCode = e.ProductCode;
                package.InstalledVersion = e.Version;
                package.Operation = e.Operation;
            }
        }

        // Update our package state
        private void ZenveVikBA_DetectPackageComplete(object sender, DetectPackageCompleteEventArgs e)
        {
            Package package = _bundle.Packages.FirstOrDefault(pkg => pkg.ID == e.PackageId);
            if (package != null)
            {
                package.CurrentState = e.State;
            }
        }

        // Detect existing version of our EXE
        private void ZenveVikBA_DetectRelatedBundle(object sender, DetectRelatedBundleEventArgs e)
        {
            // Only related bundles with the same tag update the bundle state.
            if (e.BundleTag == _bundle.Tag)
            {
                _bundle.InstalledProductCode = e.ProductCode;
                _bundle.InstalledVersion = e.Version;
                _bundle.Operation = e.Operation;
                _bundle.RelationType = e.RelationType;
            }
        }

        // Detection is complete, update the UI
        private void ZenveVikBA_DetectComplete(object sender, DetectCompleteEventArgs e)
        {
            // The detect handlers are removed once detection ends, so a later detection pass never
            // adds a second copy of each handler.
            this.DetectRelatedBundle -= new EventHandler<DetectRelatedBundleEventArgs>(ZenveVikBA_DetectRelatedBundle);
            this.DetectPackageComplete -= new EventHandler<DetectPackageCompleteEventArgs>(ZenveVikBA_DetectPackageComplete);
            this.DetectRelatedMsiPackage -= new EventHandler<DetectRelatedMsiPackageEventArgs>(ZenveVikBA_DetectRelatedMsiPackage);
            this.DetectComplete -= new EventHandler<DetectCompleteEventArgs>(ZenveVikBA_DetectComplete);

            // Check if detection completed with success
            if (e.Status == 0x00000000)
            {
                // If a configuration file was provided, attempt to deserialize configuration file
                // and apply values.
                bool errorConfigFile = false;
                // Without a configuration file the package settings come from the engine; with
                // one, the file values replace that step entirely.
                if (configurationFile == null)
                {
                    // Set minimum required values to determine prereqs and packges install/not install state
                    _bundle.DetectPackageSettings(this.Engine);

                    // If uninstalling, mark all installed packages as selected for removal
                    if (setupAction == LaunchAction.Uninstall)
                    {
                        foreach (var x in _bundle.Packages)
                        {
                            // In silent mode every package is marked for uninstall whatever its
                            // detected state; with a UI only packages detected as Present are
                            // marked.
                            if (silentMode || x.CurrentState == PackageState.Present)
                            {
                                x.Action = PackageAction.Uninstall;
                            }
                        }
                    }
                }
                else
                {
                    try
                    {
                        ApplyConfigurationFile();
                    }
                    catch (Exception ex)
                    {
                        errorConfigFile = true;
                        this.Engine.Log(LogLevel.Error, string.Format("Failed to apply configuration from configuration file. {0}", ex.Message));
                    }
                }

                // A configuration error stops the setup before planning, so nothing is installed
                // from a partly applied file.
                if (!errorConfigFile)
                {
                    // If UI, system was detected, start loading them to memory.
                    // If in silent, start planning the execution plan to install/uninstall chosen options.
                    if (silentMode)
                    {
                        // In silent mode planning starts straight after detection, and
                        // PlanComplete then starts Apply, so the whole run happens without input.
                        // The Apply page's view model gets its tasks as the wizard gives them on
                        // reaching that page, so the execute callbacks can report their states.
                        _viewModel.ApplyPageViewModel.Initialize(_bundle);
                        this.Plan();
                    }
                    else
                    {
                        // Allow the user to exit the setup (normal exit)
                        _viewModel.SetCanExit(true);

                        // Advance to next page (hides the progress window and shows the 'start' page for a bundle install)
                        _viewModel.Next();
                    }
                }
                else
                {
                    if (silentMode)
                    {
                        this.Exit();
                    }
                    else
                    {
                        // The window is closed before the dialog, so the error shows on its own
                        // and then the engine quits with the current exit code.
                        _window.Close();
                        ShowErrorDialog("Configuration error", "Failed to apply configuration from configuration file.");
                        this.Exit();
                    }
                }
            }
            else
            {
                // Save exit code
                _exitCode = e.Status;

                // On a detection failure with a UI, the dialog is shown but the engine is not told
                // to quit here; the application ends when the user closes the window.
                if (silentMode)
                {
                    this.Exit();
                }
                else
                {
                    // Display error and exit application
                    ShowErrorDialog("DETECTION_FAILED");
                }
            }
        }

        // Plan (determine what we need to do with our packages, if anything)
        private void Plan()
        {
            // Set variables
            SetVariables();

            // Attach to plan events
            this.PlanPackageBegin += new EventHandler<PlanPackageBeginEventArgs>(ZenveVikBA_PlanPackageBegin);
            this.PlanComplete += new EventHandler<PlanCompleteEventArgs>(ZenveVikBA_PlanComplete);

            // Check if we're in uninstall scenario (all product operations are uninstall).
            // Relying only on the setup LaunchAction Uninstall does not handle all scenarios.
            var bUninstall = (((!((ZenveVikBundle)_bundle).ServicePackage.AnyVersionInstalled && !((ZenveVikBundle)_bundle).ServicePackage.SelectedForInstallation) || (((ZenveVikBundle)_bundle).ServicePackage.AnyVersionInstalled && ((ZenveVikBundle)_bundle).ServicePackage.Action == PackageAction.Uninstall))
                && ((!((ZenveVikBundle)_bundle).WebPackage.AnyVersionInstalled && !((ZenveVikBundle)_bundle).WebPackage.SelectedForInstallation) || (((ZenveVikBundle)_bundle).WebPackage.AnyVersionInstalled && ((ZenveVikBundle)_bundle).WebPackage.Action == PackageAction.Uninstall)));
            // The launch action is rewritten from the actual selections, so a plain run that
            // removes everything is planned as Uninstall, and an uninstall run that keeps a
            // product is planned as Modify.
            if (setupAction != LaunchAction.Uninstall && bUninstall)
            {
                setupAction = LaunchAction.Uninstall;
            }
            else if (setupAction == LaunchAction.Uninstall && !bUninstall)
            {
                setupAction = LaunchAction.Modify;
            }

            // Start the planning process
            this.Engine.Plan(setupAction);
        }

        // Plan operation is complete
        private void ZenveVikBA_PlanComplete(object sender, PlanCompleteEventArgs e)
        {
            // A successful plan either continues straight to Apply in silent mode or enables the
            // install button.
            if (e.Status == 0)
            {
                if (silentMode)
                {
                    Apply();
                }
                else
                {
                    // Enable installation button
                    _viewModel.SetCanApply(true);
                }
            }
            else
            {
                // Save exit code
                _exitCode = e.Status;

                if (silentMode)
                {
                    this.Exit();
                }
                else
                {
                    // Disable installation button
                    _viewModel.SetCanApply(false);

                    // Display error and exit application
                    ShowErrorDialog("PLANNING_FAILED");
                }
            }
        }

        private void ZenveVikBA_PlanPackageBegin(object sender, PlanPackageBeginEventArgs e)
        {
            // The package IDs here must match the IDs in the bundle manifest exactly; any ID that
            // is not listed falls to the last branch.
            if (e.PackageId == "zenveVikService")
            {
                // If package was selected for install/update, set selection and also set/pass install folder as public property.

                if (((ZenveVikBundle)_bundle).ServicePackage.Action == PackageAction.Install || ((ZenveVikBundle)_bundle).ServicePackage.Action == PackageAction.Update)
                {
                    e.State = RequestState.Present;
                }
                else if (((ZenveVikBundle)_bundle).ServicePackage.Action == PackageAction.Uninstall)
                {
                    e.State = RequestState.Absent;
                }
                else
                {
                    e.State = RequestState.None;
                }
            }
            else if (e.PackageId == "zenveVikWebpage")
            {
                // If package was selected for install/update, set selection and also set/pass install folder as public property.

                if (((ZenveVikBundle)_bundle).WebPackage.Action == PackageAction.Install || ((ZenveVikBundle)_bundle).WebPackage.Action == PackageAction.Update)
                {
                    e.State = RequestState.Present;
                }
                else if (((ZenveVikBundle)_bundle).WebPackage.Action == PackageAction.Uninstall)
                {
                    e.State = RequestState.Absent;
                }
                else
                {
                    e.State = RequestState.None;
                }
            }
            else if (e.PackageId == "zenveVikServiceDatabase")
            {
                // If service package was selected, go with the database task.

                if (((ZenveVikBundle)_bundle).ServicePackage.Action == PackageAction.Install || ((ZenveVikBundle)_bundle).ServicePackage.Action == PackageAction.Update)
                {
                    e.State = RequestState.Present;
                }
                else
                {
                    e.State = RequestState.None;
                }
            }
            else if (e.PackageId == "zenveVikSeviceInstallStop")
            {
                // If service package was selected, go with the service stop on install task.

                if (((ZenveVikBundle)_bundle).ServicePackage.Action == PackageAction.Install || ((ZenveVikBundle)_bundle).ServicePackage.Action == PackageAction.Update)
                {
                    e.State = RequestState.Present;
                }
                else
                {
                    e.State = RequestState.None;
                }
            }
            else if (e.PackageId == "zenveVikSeviceInstallStart")
            {
                // If service package was selected, go with the service start on install task.

                if (((ZenveVikBundle)_bundle).ServicePackage.Action == PackageAction.Install || ((ZenveVikBundle)_bundle).ServicePackage.Action == PackageAction.Update)
                {
                    e.State = RequestState.Present;
                }
                else
                {
                    e.State = RequestState.None;
                }
            }
            else if (e.PackageId == "zenveVikSeviceUninstallStop")
            {
                // If service package was selected, go with the service stop on uninstall task.

                if (((ZenveVikBundle)_bundle).ServicePackage.Action == PackageAction.Uninstall)
                {
                    e.State = RequestState.Present;
                }
                else
                {
                    e.State = RequestState.None;
                }
            }
            else
            {
                // Note: Custom actions for service and web must always be rolled back to execute uninstall console tasks

                e.State = RequestState.Absent;
            }
        }

        // Set the variables passed to chained packages
        private void SetVariables()
        {
            // The engine variables are set from the current package values just before planning,
            // so values entered in the wizard or read from the file reach the chained packages.
            this.Engine.StringVariables["ZenveVikServiceInstallFolder"] = ((ZenveVikBundle)_bundle).ServicePackage.InstallFolder;
            this.Engine.StringVariables["ZenveVikServiceUserName"] = ((ZenveVikBundle)_bundle).ServicePackage.SvcUserName;
            this.Engine.StringVariables["ZenveVikServiceUserPassword"] = ((ZenveVikBundle)_bundle).ServicePackage.SvcPassword;
            this.Engine.StringVariables["ZenveVikServiceDbDatasource"] = ((ZenveVikBundle)_bundle).ServicePackage.ZenveVikDbServerName;
            this.Engine.StringVariables["ZenveVikServiceDbName"] = ((ZenveVikBundle)_bundle).ServicePackage.ZenveVikDbName;
            this.Engine.StringVariables["ZenveVikServiceCMDbDatasource"] = ((ZenveVikBundle)_bundle).ServicePackage.CmDbServerName;
            this.Engine.StringVariables["ZenveVikServiceCMDbName"] = ((ZenveVikBundle)_bundle).ServicePackage.CmDbName;
            this.Engine.StringVariables["ZenveVikServiceLicenseKey"] = ((ZenveVikBundle)_bundle).ServicePackage.LicenseKey;
            this.Engine.StringVariables["ZenveVikServiceCMWmiHostName"] = ((ZenveVikBundle)_bundle).ServicePackage.CMWmiHostName;
            this.Engine.StringVariables["ZenveVikServiceCMWmiUserName"] = ((ZenveVikBundle)_bundle).ServicePackage.CMWmiUserName;
            this.Engine.StringVariables["ZenveVikServiceCMWmiPassword"] = ((ZenveVikBundle)_bundle).ServicePackage.CMWmiPassword;
            this.Engine.StringVariables["ZenveVikServiceMetaDataPort"] = ((ZenveVikBundle)_bundle).ServicePackage.MetaDataPort;
            this.Engine.StringVariables["ZenveVikServiceNetTcpPort"] = ((ZenveVikBundle)_bundle).ServicePackage.NetTcpPort;
            this.Engine.StringVariables["ZenveVikServiceHttpPort"] = ((ZenveVikBundle)_bundle).ServicePackage.HttpPort;

            this.Engine.StringVariables["ZenveVikWebpageInstallFolder"] = ((ZenveVikBundle)_bundle).WebPackage.InstallFolder;
            this.Engine.StringVariables["ZenveVikWebpageServiceAddress"] = ((ZenveVikBundle)_bundle).WebPackage.ServiceEndpointHost;
            this.Engine.StringVariables["ZenveVikWebpageServicePort"] = ((ZenveVikBundle)_bundle).WebPackage.ServiceEndpointPort;
        }

        /// <summary>
        /// Apply the changes the user has selected, install/update/uninstall packages
        /// </summary>
        private void Apply()
        {
            // Attach to apply events
            this.ExecuteMsiMessage += new EventHandler<ExecuteMsiMessageEventArgs>(ZenveVikBA_ExecuteMsiMessage);
            this.ExecutePackageBegin += new EventHandler<ExecutePackageBeginEventArgs>(ZenveVikBA_ExecutePackageBegin);
            this.ExecutePackageComplete += new EventHandler<ExecutePackageCompleteEventArgs>(ZenveVikBA_ExecutePackageComplete);
            this.ApplyComplete += new EventHandler<ApplyCompleteEventArgs>(ZenveVikBA_ApplyComplete);

            // Initialize progress loop
            _viewModel.InitializeProgress();

            // Apply the execution plan
            this.Engine.Apply(IntPtr.Zero);
        }

        // Apply (install/update/uninstall) is completed
        private void ZenveVikBA_ApplyComplete(object sender, ApplyCompleteEventArgs e)
        {
            // Apply handlers are removed for the same reason; Apply adds them again on every call.
            this.ExecuteMsiMessage -= new EventHandler<ExecuteMsiMessageEventArgs>(ZenveVikBA_ExecuteMsiMessage);
            this.ExecutePackageBegin -= new EventHandler<ExecutePackageBeginEventArgs>(ZenveVikBA_ExecutePackageBegin);
            this.ExecutePackageComplete -= new EventHandler<ExecutePackageCompleteEventArgs>(ZenveVikBA_ExecutePackageComplete);
            this.ApplyComplete -= new EventHandler<ApplyCompleteEventArgs>(ZenveVikBA_ApplyComplete);

            // The apply status becomes the bundle exit code, with 0 meaning success in both silent
            // and UI runs.
            _exitCode = e.Status;
            if (!silentMode)
            {
                // Any non-zero status counts as an error in the UI.
                SetupTaskState taskState = e.Status == 0 ? SetupTaskState.Success : SetupTaskState.Error;

                // Stop the progress loop
                _viewModel.ChangeBundleState(taskState);
                // Completion in UI mode is left to the view model, and the engine quits when the
                // window is closed.
                _viewModel.ProgressCompleted();
            }
            else
            {
                this.Exit();
            }
        }

        // Track package install/update/uninstall MSI errors
        private void ZenveVikBA_ExecutePackageComplete(object sender, ExecutePackageCompleteEventArgs e)
        {
            // Package IDs are matched case-insensitively here, while the detect handlers compare
            // them exactly.
            Package package = ((ZenveVikBundle)_bundle).Packages.Where(p => p.ID.Equals(e.PackageId, StringComparison.InvariantCultureIgnoreCase)).FirstOrDefault();
            var rollback = false;
            if (package != null)
            {
                // The rollback flag comes from the matching begin event; a package not in the
                // bundle list is always reported as not rolled back.
                rollback = package.WasRolledBack;
            }

            if (e.Status == 0)
            {
                _viewModel.ChangeSetupTaskStatus(e.PackageId, "ProcessPackage", SetupTaskState.Success, rollback);
            }
            else
            {
                _viewModel.ChangeSetupTaskStatus(e.PackageId, "ProcessPackage", SetupTaskState.Error, rollback);
            }
        }

        // Inform the view model that install/update/uninstall process started
        private void ZenveVikBA_ExecutePackageBegin(object sender, ExecutePackageBeginEventArgs e)
        {
            Package package = ((ZenveVikBundle)_bundle).Packages.Where(p => p.ID.Equals(e.PackageId, StringComparison.InvariantCultureIgnoreCase)).FirstOrDefault();
            // ShouldExecute is false when the engine runs the package for rollback, so the flag
            // stored on the package lets the complete and MSI-message handlers report the same
            // rollback state.
            var rollback = !e.ShouldExecute;
            if (package != null)
            {
                package.WasRolledBack = !e.ShouldExecute;
            }

            _viewModel.ChangeSetupTaskStatus(e.PackageId, "ProcessPackage", SetupTaskState.InProgress, rollback);
        }

        // Interprets MSI message status event.
        // Special arguments passed by custom action dlls mark the MSI message status as a custom package message.
        // This is used to update the 'View logs' GUI with 'did not execute' and 'rolledback' information, which would 
        // not otherwise be disclosed.
        private void ZenveVikBA_ExecuteMsiMessage(object sender, ExecuteMsiMessageEventArgs e)
        {
            // Only ActionData messages that start with "PackageCAStatusMessage" are treated as
            // sub-task status; the expected shape is
            // "PackageCAStatusMessage;<subTaskName>;<stateNumber>", for example
            // "PackageCAStatusMessage;CreateDb;2", which gives sub-task "CreateDb" with state
            // (SetupTaskState)2.
            if (e.MessageType == InstallMessage.ActionData && e.Message.StartsWith("PackageCAStatusMessage"))
            {
                Package package = ((ZenveVikBundle)_bundle).Packages.Where(p => p.ID.Equals(e.PackageId, StringComparison.InvariantCultureIgnoreCase)).FirstOrDefault();
                var rollback = false;
                if (package != null)
                {
                    rollback = package.WasRolledBack;
                }

                // A message with fewer than three ';' parts or a non-numeric state throws here and
                // is ignored, so one malformed message never stops the apply.
                try
                {
                    string[] messageParams = e.Message.Split(';');
                    string subTaskName = messageParams[1];
                    SetupTaskState taskState = (SetupTaskState)(int.Parse(messageParams[2]));

                    _viewModel.ChangeSetupTaskStatus(e.PackageId, subTaskName, taskState, rollback);
                }
                catch
                {
                }
            }
        }
        #endregion
    }
}
