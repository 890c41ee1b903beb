/*
 * Runs a multi-page setup wizard. It builds one page and one view model for each step, and it
 * chooses the next or previous page from the start page's web and service package actions. It also
 * shows a UAC shield image when UAC is supported and the user is not elevated. It does not assign
 * CurrentPageView itself: ChangePage raises BeforeNext, then RequestPlan when the target is the
 * apply page, then RequestNext, and the listeners show the page. Button state travels two ways:
 * the CanBack, CanNext, CanApply and CanExit properties feed the CanExecute of lazily built
 * RelayCommands, while the On...Changed methods raise events for listeners. During installation,
 * InitializeProgress, ChangeSetupTaskStatus, ChangeBundleState and ProgressCompleted pass progress
 * on to the apply page's view model.
 */
using Velvenor.ZenveVik.Management.ZenveVikBA.Framework;
using Velvenor.ZenveVik.Management.ZenveVikBA.Models;
using Velvenor.ZenveVik.Management.ZenveVikBA.Views.Pages;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows;
using System.Windows.Input;
using System.Windows.Navigation;

namespace Velvenor.ZenveVik.Management.ZenveVikBA.ViewModels
{
    public class MainWindowViewModel : ViewModelBase
    {
        #region fields

        private Visibility _uacShieldVisibility;
        private ImageSource _uacShield;
        /// <summary>
        /// _canBack is also written directly by Back and Next, which skips the
        /// RaiseCanExecuteChanged call in the CanBack setter.
        /// </summary>
        private Boolean _canBack;
        /// <summary>
        /// Each command field stays null until its ICommand property is first read, so the Can*
        /// setters test for null and can run before any command exists.
        /// </summary>
        private RelayCommand _backCommand;
        private Boolean _canNext;
        private Visibility _nextCommandVisibility;
        private RelayCommand _nextCommand;
        private Boolean _canApply;
        private Visibility _applyCommandVisibility;
        private RelayCommand _applyCommand;
        private Boolean _canExit;
        private RelayCommand _exitCommand;

        #endregion fields

        #region methods constructor

        public MainWindowViewModel() : base()
        {
            // Runs before any page is built, since the shield depends only on UserElevation and
            // not on any page.
            this.InitializeUacIcon();
            
            // No command exists yet, so these setters only store false, and each command's
            // CanExecute returns false from its first query.
            this.CanBack = false;
            this.CanNext = false;
            this.CanExit = false;
            this.CanApply = false;

            // Next is shown and Apply hidden until ChangePage targets the apply page, which swaps
            // the two.
            this.ApplyCommandVisibility = Visibility.Collapsed;
            this.NextCommandVisibility = Visibility.Visible;

            // Each page is built once with its own view model and kept for the life of this
            // object. Going back to a page therefore hands the same instance and view model to
            // ChangePage again.
            this.StartPageViewModel = new StartPageViewModel();
            this.StartPage = new StartPage(this.StartPageViewModel);

            this.LicenseAgreementPageViewModel = new LicenseAgreementPageViewModel();
            this.LicenseAgreementPage = new LicenseAgreementPage(this.LicenseAgreementPageViewModel);

            this.WebAppGeneralPageViewModel = new WebAppGeneralPageViewModel();
            this.WebAppGeneralPage = new WebAppGeneralPage(this.WebAppGeneralPageViewModel);

            this.ServiceGeneralPageViewModel = new ServiceGeneralPageViewModel();
            this.ServiceGeneralPage = new ServiceGeneralPage(this.ServiceGeneralPageViewModel);

            this.ServiceConfigPageViewModel = new ServiceConfigPageViewModel();
            this.ServiceConfigPage = new ServiceConfigPage(this.ServiceConfigPageViewModel);

            this.ServiceCmConfigPageViewModel = new ServiceCmConfigPageViewModel();
            this.ServiceCmConfigPage = new ServiceCmConfigPage(this.ServiceCmConfigPageViewModel);

            this.ApplyPageViewModel = new ApplyPageViewModel();
            this.ApplyPage = new ApplyPage(this.ApplyPageViewModel);

            // Database validation on the service configuration page disables back when it starts
            // and enables it again when it ends, through CanBackChanged. The CanBack property
            // itself is not changed by these handlers.
            this.ServiceConfigPageViewModel.DatabaseValidationStarted += new ServiceConfigPageViewModel.DatabaseValidationStartedEventHandler(ServiceConfigPageViewModel_DatabaseValidationStarted);
            this.ServiceConfigPageViewModel.DatabaseValidationCompleted += new ServiceConfigPageViewModel.DatabaseValidationCompletedEventHandler(ServiceConfigPageViewModel_DatabaseValidationCompleted);
        }

        #endregion methods constructor

        #region properties wizard

        public String WindowName { get; set; }
        /// <summary>
        /// Back and Next read this to pick the neighbouring page, but nothing in this class assigns
        /// it, so they only see what outside code has stored here.
        /// </summary>
        public PageFunction<WizardResult> CurrentPageView { get; set; }
        /// <summary>
        /// ChangePage detaches its ErrorsChanged handler from this view model, so it has to be the
        /// one passed to the previous ChangePage for the handler to come off.
        /// </summary>
        public ViewModelBase CurrentPageViewModel { get; set; }

        private StartPage StartPage { get; set; }
        private StartPageViewModel StartPageViewModel { get; set; }

        private LicenseAgreementPage LicenseAgreementPage { get; set; }
        private LicenseAgreementPageViewModel LicenseAgreementPageViewModel { get; set; }

        private WebAppGeneralPage WebAppGeneralPage { get; set; }
        private WebAppGeneralPageViewModel WebAppGeneralPageViewModel { get; set; }

        private ServiceGeneralPage ServiceGeneralPage { get; set; }
        private ServiceGeneralPageViewModel ServiceGeneralPageViewModel { get; set; }

        private ServiceConfigPage ServiceConfigPage { get; set; }
        private ServiceConfigPageViewModel ServiceConfigPageViewModel { get; set; }

        private ServiceCmConfigPage ServiceCmConfigPage { get; set; }
        private ServiceCmConfigPageViewModel ServiceCmConfigPageViewModel { get; set; }

        /// <summary>
        /// This is the only page view model exposed publicly, and its setter is private; the
        /// progress methods below reach the apply page through it.
        /// </summary>
        public ApplyPageViewModel ApplyPageViewModel { get; private set; }
        private ApplyPage ApplyPage { get; set; }

        #endregion properties wizard

        #region event handlers ServiceConfigPageViewModel

        /// <summary>
        /// Re-enables back once database validation on the service configuration page has finished.
        /// </summary>
        private void ServiceConfigPageViewModel_DatabaseValidationCompleted(object sender)
        {
            this.OnCanBackChanged(true);
        }

        private void ServiceConfigPageViewModel_DatabaseValidationStarted(object sender)
        {
            this.OnCanBackChanged(false);
        }

        #endregion event handlers ServiceConfigPageViewModel

        #region event handlers

        /// <summary>
        /// ChangePage attaches this handler to the current page's view model only. Each change in
        /// that view model's errors reports its IsValid as the new can-next value.
        /// </summary>
        private void PageViewModel_ErrorsChanged(object sender, DataErrorsChangedEventArgs e)
        {
            OnCanNextChanged(((ViewModelBase)sender).IsValid);
        }

        #endregion event handlers

        #region functions

        /// <summary>
        /// Reads the Password of the cmWmiPassword control on the CM configuration page directly,
        /// not through its view model.
        /// </summary>
        public String GetCmWmiPassword()
        {
            return this.ServiceCmConfigPage.cmWmiPassword.Password;
        }

        /// <summary>
        /// Reads the Password of the servicePassword control on the service configuration page, in
        /// the same way as GetCmWmiPassword.
        /// </summary>
        public String GetServicePassword()
        {
            return this.ServiceConfigPage.servicePassword.Password;
        }

        /// <summary>
        /// Asks listeners to show newPage with newPageViewModel. A null newPage returns without
        /// raising any event. A null newPageViewModel still changes the page, but then no error
        /// handler is attached and CanNextChanged is not raised.
        /// </summary>
        private void ChangePage(PageFunction<WizardResult> newPage, ViewModelBase newPageViewModel)
        {
            if (newPage != null)
            {
                // Raised first, before the buttons swap or the new page is validated.
                this.OnBeforeNext();

                // Only the apply page shows Apply instead of Next. Every other page restores Next,
                // so going back from the apply page swaps the buttons again.
                if (newPage is ApplyPage)
                {
                    this.ApplyCommandVisibility = Visibility.Visible;
                    this.NextCommandVisibility = Visibility.Collapsed;
                    // Raised before RequestNext, so RequestPlan listeners run before RequestNext
                    // listeners receive the apply page.
                    this.OnRequestPlan();
                }
                else
                {
                    this.ApplyCommandVisibility = Visibility.Collapsed;
                    this.NextCommandVisibility = Visibility.Visible;
                }


                // Detaching with a new delegate works because delegates with the same target and
                // method compare equal. This relies on CurrentPageViewModel still holding the view
                // model attached by the earlier call.
                if (this.CurrentPageViewModel != null)
                {
                    this.CurrentPageViewModel.ErrorsChanged -= new EventHandler<DataErrorsChangedEventArgs>(this.PageViewModel_ErrorsChanged);
                }

                if (newPageViewModel != null)
                {
                    newPageViewModel.ErrorsChanged += new EventHandler<DataErrorsChangedEventArgs>(this.PageViewModel_ErrorsChanged);
                    // Validating now and reporting IsValid updates the next control for the new
                    // page at once, instead of waiting for the page's next ErrorsChanged.
                    newPageViewModel.Validate();
                    this.OnCanNextChanged(newPageViewModel.IsValid);
                }

                // Raised last, after listeners have received the new page's can-next state.
                this.OnRequestNext(newPage, newPageViewModel);
            }
        }

        /// <summary>
        /// Puts the wizard into its installing state. Apply, Exit and Back are disabled through
        /// their events, the bundle is marked InProgress, and the apply page swaps its start
        /// message for the progress view. ProgressCompleted later re-enables Exit, but not Back or
        /// Apply.
        /// </summary>
        public void InitializeProgress()
        {
            this.OnCanApplyChanged(false);
            this.OnCanExitChanged(false);
            this.OnCanBackChanged(false);
            this.ChangeBundleState(SetupTaskState.InProgress);

            this.ApplyPageViewModel.StartMessageVisibility = Visibility.Collapsed;
            this.ApplyPageViewModel.ProgressVisibility = Visibility.Visible;
        }

        public void ProgressCompleted()
        {
            this.OnCanExitChanged(true);
        }

        /// <summary>
        /// This method and ChangeBundleState pass their arguments unchanged to ApplyPageViewModel,
        /// which holds the progress display.
        /// </summary>
        public void ChangeSetupTaskStatus(String packageID, String subTaskID, SetupTaskState state, Boolean isRollback)
        {
            this.ApplyPageViewModel.ChangeSetupTaskStatus(packageID, subTaskID, state, isRollback);
        }

        public void ChangeBundleState(SetupTaskState state)
        {
            this.ApplyPageViewModel.ChangeBundleState(state);
        }

        #endregion functions

        #region methods initialize UAC icon

        #region structures and enumeration UAC icon

        /// <summary>
        /// Managed layout of the shell's stock icon info structure. LayoutKind.Sequential keeps the
        /// fields in this order, which must match the native layout, and StuctureSize must be
        /// filled in before the native call.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct StockIconInfo
        {
            #region fields

            public UInt32 StuctureSize;
            public IntPtr Handle;
            public Int32 ImageIndex;
            public Int32 Identifier;
            /// <summary>
            /// Path is marshalled as a fixed inline buffer of 260 UTF-16 characters, the
            /// MAX_PATH-sized path field of the native structure.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
            public String Path;

            #endregion fields
        }

        /// <summary>
        /// Identifier values for SHGetStockIconInfo. The numbers are the shell's own and are not
        /// contiguous, so each one must stay as written; only Shield is used here.
        /// </summary>
        public enum StockIconIdentifier : uint
        {
            DocumentNotAssociated = 0,
            DocumentAssociated = 1,
            Application = 2,
            Folder = 3,
            FolderOpen = 4,
            Drive525 = 5,
            Drive35 = 6,
            DriveRemove = 7,
            DriveFixed = 8,
            DriveNetwork = 9,
            DriveNetworkDisabled = 10,
            DriveCD = 11,
            DriveRAM = 12,
            World = 13,
            Server = 15,
            Printer = 16,
            MyNetwork = 17,
            Find = 22,
            Help = 23,
            Share = 28,
            Link = 29,
            SlowFile = 30,
            Recycler = 31,
            RecyclerFull = 32,
            MediaCDAudio = 40,
            Lock = 47,
            AutoList = 49,
            PrinterNet = 50,
            ServerShare = 51,
            PrinterFax = 52,
            PrinterFaxNet = 53,
            PrinterFile = 54,
            Stack = 55,
            MediaSVCD = 56,
            StuffedFolder = 57,
            DriveUnknown = 58,
            DriveDVD = 59,
            MediaDVD = 60,
            MediaDVDRAM = 61,
            MediaDVDRW = 62,
            MediaDVDR = 63,
            MediaDVDROM = 64,
            MediaCDAudioPlus = 65,
            MediaCDRW = 66,
            MediaCDR = 67,
            MediaCDBurn = 68,
            MediaBlankCD = 69,
            MediaCDROM = 70,
            AudioFiles = 71,
            ImageFiles = 72,
            VideoFiles = 73,
            MixedFiles = 74,
            FolderBack = 75,
            FolderFront = 76,
            Shield = 77,
            Warning = 78,
            Info = 79,
            Error = 80,
            Key = 81,
            Software = 82,
            Rename = 83,
            Delete = 84,
            MediaAudioDVD = 85,
            MediaMovieDVD = 86,
            MediaEnhancedCD = 87,
            MediaEnhancedDVD = 88,
            MediaHDDVD = 89,
            MediaBluRay = 90,
            MediaVCD = 91,
            MediaDVDPlusR = 92,
            MediaDVDPlusRW = 93,
            DesktopPC = 94,
            MobilePC = 95,
            Users = 96,
            MediaSmartMedia = 97,
            MediaCompactFlash = 98,
            DeviceCellPhone = 99,
            DeviceCamera = 100,
            DeviceVideoCamera = 101,
            DeviceAudioPlayer = 102,
            NetworkConnect = 103,
            Internet = 104,
            ZipFile = 105,
            Settings = 106,
        }

        /// <summary>
        /// Combinable flag bits for SHGetStockIconInfo. InitializeUacIcon asks only for Handle, so
        /// the icon comes back in StockIconInfo.Handle.
        /// </summary>
        [Flags]
        public enum StockIconOptions : uint
        {
            Small = 0x000000001,
            ShellSize = 0x000000004,
            Handle = 0x000000100,
            SystemIndex = 0x000004000,
            LinkOverlay = 0x000008000,
            Selected = 0x000010000
        }

        #endregion structures and enumeration UAC icon

        #region functions initialize UAC icon

        /// <summary>
        /// Fills info for the given stock icon. CharSet.Unicode matches the struct's Unicode path
        /// buffer, and ExactSpelling binds to the export under exactly this name.
        /// </summary>
        [DllImport("Shell32.dll", CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = false)]
        internal static extern int SHGetStockIconInfo(StockIconIdentifier identifier, StockIconOptions flags, ref StockIconInfo info);

        /// <summary>
        /// Frees an icon handle; InitializeUacIcon calls it once the shield handle has been turned
        /// into an ImageSource.
        /// </summary>
        [DllImport("User32.dll", SetLastError = true)]
        internal static extern bool DestroyIcon(IntPtr handle);

        /// <summary>
        /// Keeps the shield hidden unless the operating system supports UAC and the current user is
        /// not elevated. In that case it asks the shell for the shield stock icon as a handle,
        /// converts it to a WPF ImageSource and shows it.
        /// </summary>
        private void InitializeUacIcon()
        {
            UacShieldVisibility = Visibility.Collapsed;
            if (UserElevation.OperatingSystemSupportsUac && !UserElevation.UserIsElevated)
            {
                StockIconInfo iconInfo = new StockIconInfo();
                // The native call reads the structure's size from this field, so it has to be set
                // before the call.
                iconInfo.StuctureSize = (uint)Marshal.SizeOf(typeof(StockIconInfo));
                SHGetStockIconInfo(StockIconIdentifier.Shield, StockIconOptions.Handle, ref iconInfo);
                IntPtr iconHandle = iconInfo.Handle;
                ImageSource imageSource;
                try
                {
                    // Int32Rect.Empty converts the whole icon rather than a region of it.
                    imageSource = Imaging.CreateBitmapSourceFromHIcon(iconHandle, Int32Rect.Empty, null);
                }
                finally
                {
                    // Placed in finally so the handle is released even if the conversion throws;
                    // only the ImageSource is used after this point.
                    DestroyIcon(iconHandle);
                }
                // Only a non-null image is shown; otherwise the shield stays collapsed, as set on
                // the method's first line.
                if (imageSource != null)
                {
                    UacShield = imageSource;
                    UacShieldVisibility = Visibility.Visible;
                }
            }
        }

        #endregion functions initialize UAC icon

        #endregion methods initialize UAC icon

        #region properties UAC icon

        /// <summary>
        /// Bound by the view. This setter, like the other Visibility setters here, raises
        /// PropertyChanged on every assignment, even when the value is unchanged.
        /// </summary>
        public Visibility UacShieldVisibility
        {
            get { return _uacShieldVisibility; }
            set
            {
                _uacShieldVisibility = value;
                this.OnPropertyChanged(() => this.UacShieldVisibility);
            }
        }
        public ImageSource UacShield
        {
            get { return _uacShield; }
            set
            {
                _uacShield = value;
                this.OnPropertyChanged(() => this.UacShield);
            }
        }

        #endregion properties UAC icon

        #region commands

        #region methods Back

        /// <summary>
        /// Picks the previous page from CurrentPageView and the start page's package actions,
        /// mirroring Next. For example, with the service action Install and the web action
        /// Uninstall, Next runs StartPage, LicenseAgreementPage, ServiceGeneralPage,
        /// ServiceCmConfigPage, ServiceConfigPage, ApplyPage, and Back from ApplyPage goes to
        /// ServiceConfigPage. On StartPage or DetectionProgressPage the call changes nothing.
        /// </summary>
        public void Back()
        {
            // Returning to the start page also clears the back flag. The field is written
            // directly, so the back command's CanExecuteChanged is not raised here.
            if (this.CurrentPageView is LicenseAgreementPage)
            {
                _canBack = false;
                this.ChangePage(this.StartPage, this.StartPageViewModel);
            }
            // This if stands apart from the one above, and the chain it starts has no branch for
            // LicenseAgreementPage or StartPage.
            if (this.CurrentPageView is WebAppGeneralPage)
            {
                this.ChangePage(this.LicenseAgreementPage, this.LicenseAgreementPageViewModel);
            }
            else
                if (this.CurrentPageView is ServiceGeneralPage)
                {
                    // With the web action None or Uninstall, Next skipped the web settings page,
                    // so back goes straight to the license page.
                    if(StartPageViewModel.WebPackageAction == PackageAction.None
                        || StartPageViewModel.WebPackageAction == PackageAction.Uninstall)
                    {
                        this.ChangePage(this.LicenseAgreementPage, this.LicenseAgreementPageViewModel);
                    }
                    else
                    {
                        this.ChangePage(this.WebAppGeneralPage, this.WebAppGeneralPageViewModel);
                    }
                }
                else
                    if (this.CurrentPageView is ServiceCmConfigPage)
                    {
                        this.ChangePage(this.ServiceGeneralPage, this.ServiceGeneralPageViewModel);
                    }
                    else
                        if (this.CurrentPageView is ServiceConfigPage)
                        {
                            this.ChangePage(this.ServiceCmConfigPage, this.ServiceCmConfigPageViewModel);
                        }
                        else
                            if (this.CurrentPageView is ApplyPage)
                            {
                                // From the apply page there are three cases. If neither action
                                // installs or updates anything, every settings page was skipped
                                // and back returns to StartPage. If only the web action is Install
                                // or Update, WebAppGeneralPage was the last page. When the service
                                // action is anything but None or Uninstall, ServiceConfigPage was
                                // the last page.
                                if ((StartPageViewModel.ServicePackageAction == PackageAction.None
                                        || StartPageViewModel.ServicePackageAction == PackageAction.Uninstall)
                                    && (StartPageViewModel.WebPackageAction == PackageAction.None
                                        || StartPageViewModel.WebPackageAction == PackageAction.Uninstall))
                                    {
                                        _canBack = false;
                                        this.ChangePage(this.StartPage, this.StartPageViewModel);
                                    }
                                    else if ((StartPageViewModel.ServicePackageAction == PackageAction.None
                                        || StartPageViewModel.ServicePackageAction == PackageAction.Uninstall)
                                        && (StartPageViewModel.WebPackageAction == PackageAction.Install
                                        || StartPageViewModel.WebPackageAction == PackageAction.Update))
                                    {
                                        this.ChangePage(this.WebAppGeneralPage, this.WebAppGeneralPageViewModel);
                                    }
                                    else
                                    {
                                        this.ChangePage(this.ServiceConfigPage, this.ServiceConfigPageViewModel);
                                    }
                            }
        }

        #endregion methods

        #region propeties Back

        /// <summary>
        /// Controls only the back command's CanExecute. The back state sent through CanBackChanged
        /// does not touch this property.
        /// </summary>
        public Boolean CanBack
        {
            get { return _canBack; }
            set
            {
                _canBack = value;
                if (this._backCommand != null)
                {
                    this._backCommand.RaiseCanExecuteChanged();
                }
            }
        }

        /// <summary>
        /// Built on first read, so one RelayCommand serves all bindings; its CanExecute reads
        /// CanBack each time it is queried.
        /// </summary>
        public ICommand BackCommand
        {
            get
            {
                if (this._backCommand == null)
                {
                    this._backCommand = new RelayCommand(param =>
                    {
                        this.Back();
                    }, param => { return this.CanBack; });
                }
                return this._backCommand;
            }
        }

        #endregion propeties

        #region methods Next

        /// <summary>
        /// Picks the next page from CurrentPageView and the start page's package actions. If both
        /// actions are None or Uninstall, the start page jumps straight to ApplyPage. Web work adds
        /// LicenseAgreementPage and WebAppGeneralPage, and service work adds LicenseAgreementPage
        /// and the three service pages before ApplyPage; ApplyPage itself has no next page.
        /// </summary>
        public void Next()
        {
            // The detection page leads to the start page with back cleared; Back has no branch for
            // StartPage in any case.
            if (this.CurrentPageView is DetectionProgressPage)
            {
                _canBack = false;
                this.ChangePage(this.StartPage, this.StartPageViewModel);
            }
            else
            if (this.CurrentPageView is StartPage)
            {
                // Every page after the start page allows back. The flag is set through the field,
                // so no CanExecuteChanged is raised.
                _canBack = true;
                // The license page follows whenever either action is other than None or Uninstall;
                // with no work on either package the wizard goes straight to ApplyPage.
                if(StartPageViewModel.ServicePackageAction == PackageAction.None 
                    || StartPageViewModel.ServicePackageAction == PackageAction.Uninstall)
                {
                    if (StartPageViewModel.WebPackageAction == PackageAction.None
                    || StartPageViewModel.WebPackageAction == PackageAction.Uninstall)
                    {
                        this.ChangePage(this.ApplyPage, this.ApplyPageViewModel);
                    }
                    else
                    {
                        this.ChangePage(this.LicenseAgreementPage, this.LicenseAgreementPageViewModel);
                    }
                }
                else
                {
                    this.ChangePage(this.LicenseAgreementPage, this.LicenseAgreementPageViewModel);
                }
            }
            else
                if (this.CurrentPageView is LicenseAgreementPage)
                {
                    // Web settings come before service settings: WebAppGeneralPage follows if the
                    // web action is anything but None or Uninstall, otherwise the service pages
                    // follow at once.
                    if (StartPageViewModel.WebPackageAction == PackageAction.None
                        || StartPageViewModel.WebPackageAction == PackageAction.Uninstall)
                    {
                        this.ChangePage(this.ServiceGeneralPage, this.ServiceGeneralPageViewModel);
                    }
                    else
                    {
                        this.ChangePage(this.WebAppGeneralPage, this.WebAppGeneralPageViewModel);
                    }
                }
                else
                    if (this.CurrentPageView is WebAppGeneralPage)
                    {
                        // After the web page, service work continues at ServiceGeneralPage;
                        // without it ApplyPage follows.
                        _canBack = true;
                        if (StartPageViewModel.ServicePackageAction == PackageAction.None
                        || StartPageViewModel.ServicePackageAction == PackageAction.Uninstall)
                        {
                            this.ChangePage(this.ApplyPage, this.ApplyPageViewModel);
                        }
                        else
                        {
                            this.ChangePage(this.ServiceGeneralPage, this.ServiceGeneralPageViewModel);
                        }                        
                    }
                    else
                        if (this.CurrentPageView is ServiceGeneralPage)
                        {
                            // The three service pages always run in this order: general, CM
                            // configuration, then configuration.
                            this.ChangePage(this.ServiceCmConfigPage, this.ServiceCmConfigPageViewModel);
                        }
                        else
                            if (this.CurrentPageView is ServiceCmConfigPage)
                            {
                                this.ChangePage(this.ServiceConfigPage, this.ServiceConfigPageViewModel);
                            }
                            else
                                if (this.CurrentPageView is ServiceConfigPage)
                                {
                                    this.ChangePage(this.ApplyPage, this.ApplyPageViewModel);
                                }
        }

        #endregion methods

        #region properties

        /// <summary>
        /// Drives only the next command's CanExecute. ChangePage and PageViewModel_ErrorsChanged
        /// report validity through CanNextChanged and leave this property unchanged.
        /// </summary>
        public Boolean CanNext
        {
            get { return _canNext; }
            set
            {
                _canNext = value;
                if (this._nextCommand != null)
                {
                    this._nextCommand.RaiseCanExecuteChanged();
                }
            }
        }

        /// <summary>
        /// ChangePage always sets this together with ApplyCommandVisibility, so after any page
        /// change exactly one of Next and Apply is visible.
        /// </summary>
        public Visibility NextCommandVisibility
        {
            get { return _nextCommandVisibility; }
            set
            {
                _nextCommandVisibility = value;
                this.OnPropertyChanged(() => this.NextCommandVisibility);
            }
        }

        /// <summary>
        /// Built lazily in the same way as BackCommand; its CanExecute reads CanNext.
        /// </summary>
        public ICommand NextCommand
        {
            get
            {
                if (this._nextCommand == null)
                {
                    this._nextCommand = new RelayCommand(param =>
                    {
                        this.Next();
                    }, param => { return this.CanNext; });
                }
                return this._nextCommand;
            }
        }

        #endregion properties

        #region functions

        /// <summary>
        /// Raises CanApplyChanged only; the CanApply property and the apply command's CanExecute
        /// stay as they are.
        /// </summary>
        public void SetCanApply(Boolean canApply)
        {
            this.OnCanApplyChanged(canApply);
        }

        /// <summary>
        /// Only raises RequestApply; the apply work is left to its handlers.
        /// </summary>
        public void Apply()
        {
            this.OnRequestApply();
        }

        #endregion functions

        #region properties

        public Boolean CanApply
        {
            get { return _canApply; }
            set
            {
                _canApply = value;
                if (this._applyCommand != null)
                {
                    this._applyCommand.RaiseCanExecuteChanged();
                }
            }
        }

        public Visibility ApplyCommandVisibility
        {
            get { return _applyCommandVisibility; }
            set
            {
                _applyCommandVisibility = value;
                this.OnPropertyChanged(() => this.ApplyCommandVisibility);
            }
        }

        /// <summary>
        /// Built lazily in the same way as BackCommand; its CanExecute reads CanApply.
        /// </summary>
        public ICommand ApplyCommand
        {
            get
            {
                if (this._applyCommand == null)
                {
                    this._applyCommand = new RelayCommand(param =>
                    {
                        this.Apply();
                    }, param => { return this.CanApply; });
                }
                return this._applyCommand;
            }
        }

        #endregion properties

        #region functions

        /// <summary>
        /// Like SetCanApply, this raises only the event and does not set CanExit.
        /// </summary>
        public void SetCanExit(Boolean canExit)
        {
            this.OnCanExitChanged(canExit);
        }

        public void Exit()
        {
            this.OnRequestExit();
        }

        #endregion functions

        #region properties

        public Boolean CanExit
        {
            get { return _canExit; }
            set
            {
                _canExit = value;
                if (this._exitCommand != null)
                {
                    this._exitCommand.RaiseCanExecuteChanged();
                }
            }
        }

        /// <summary>
        /// Built lazily in the same way as BackCommand; its CanExecute reads CanExit.
        /// </summary>
        public ICommand ExitCommand
        {
            get
            {
                if (this._exitCommand == null)
                {
                    this._exitCommand = new RelayCommand(param =>
                    {
                        this.Exit();
                    }, param => { return this.CanExit; });
                }
                return this._exitCommand;
            }
        }

        #endregion properties

        #endregion commands

        #region events

        public delegate void RequestExitEventHandler(Object sender);

        /// <summary>
        /// Occurs when exit is requested.
        /// </summary>
        public event RequestExitEventHandler RequestExit;

        /// <summary>
        /// Raises the <seealso cref="RequestExit"/> event.
        /// </summary>
        protected void OnRequestExit()
        {
            // The handler is copied to a local before the null test, so an unsubscribe between the
            // test and the call cannot leave a null delegate to invoke. Every On... method below
            // follows the same pattern.
            RequestExitEventHandler handler = this.RequestExit;
            if (handler != null)
            {
                handler(this);
            }
        }

        /// <summary>
        /// Carries the target page and its view model. It is raised only from ChangePage, after the
        /// new page has been validated.
        /// </summary>
        public delegate void RequestNextEventHandler(Object sender, PageFunction<WizardResult> newPage, ViewModelBase newPageViewModel);

        /// <summary>
        /// Occurs when a page change is requested.
        /// </summary>
        public event RequestNextEventHandler RequestNext;

        /// <summary>
        /// Raises the <seealso cref="RequestNext"/> event.
        /// </summary>
        protected void OnRequestNext(PageFunction<WizardResult> newPage, ViewModelBase newPageViewModel)
        {
            RequestNextEventHandler handler = this.RequestNext;
            if (handler != null)
            {
                handler(this, newPage, newPageViewModel);
            }
        }

        /// <summary>
        /// Raised from ChangePage before any other change for the new page.
        /// </summary>
        public delegate void BeforeNextEventHandler(Object sender);

        /// <summary>
        /// Occurs before the page is changed.
        /// </summary>
        public event BeforeNextEventHandler BeforeNext;

        /// <summary>
        /// Raises the <seealso cref="BeforeNext"/> event.
        /// </summary>
        protected void OnBeforeNext()
        {
            BeforeNextEventHandler handler = this.BeforeNext;
            if (handler != null)
            {
                handler(this);
            }
        }

        /// <summary>
        /// Raised from ChangePage only when the target is ApplyPage, before RequestNext.
        /// </summary>
        public delegate void RequestPlanEventHandler(Object sender);

        /// <summary>
        /// Occurs when plan is requested.
        /// </summary>
        public event RequestPlanEventHandler RequestPlan;

        /// <summary>
        /// Raises the <seealso cref="RequestPlan"/> event.
        /// </summary>
        protected void OnRequestPlan()
        {
            RequestPlanEventHandler handler = this.RequestPlan;
            if (handler != null)
            {
                handler(this);
            }
        }

        public delegate void RequestApplyEventHandler(Object sender);

        /// <summary>
        /// Occurs when apply is requested.
        /// </summary>
        public event RequestApplyEventHandler RequestApply;

        /// <summary>
        /// Raises the <seealso cref="RequestApply"/> event.
        /// </summary>
        protected void OnRequestApply()
        {
            RequestApplyEventHandler handler = this.RequestApply;
            if (handler != null)
            {
                handler(this);
            }
        }

        /// <summary>
        /// Raised by ChangePage after validating the new page and by PageViewModel_ErrorsChanged;
        /// both send the current page view model's IsValid.
        /// </summary>
        public delegate void CanNextChangedEventHandler(Object sender, Boolean canNext);

        /// <summary>
        /// Occurs when can next changed.
        /// </summary>
        public event CanNextChangedEventHandler CanNextChanged;

        /// <summary>
        /// Raises the <seealso cref="CanNextChanged"/> event.
        /// </summary>
        protected void OnCanNextChanged(Boolean canNext)
        {
            CanNextChangedEventHandler handler = this.CanNextChanged;
            if (handler != null)
            {
                handler(this, canNext);
            }
        }

        /// <summary>
        /// Raised by the database validation handlers and by InitializeProgress; this event and the
        /// CanBack property are set independently.
        /// </summary>
        public delegate void CanBackChangedEventHandler(Object sender, Boolean canBack);

        /// <summary>
        /// Occurs when can back changed.
        /// </summary>
        public event CanBackChangedEventHandler CanBackChanged;

        /// <summary>
        /// Raises the <seealso cref="CanBackChanged"/> event.
        /// </summary>
        protected void OnCanBackChanged(Boolean canBack)
        {
            CanBackChangedEventHandler handler = this.CanBackChanged;
            if (handler != null)
            {
                handler(this, canBack);
            }
        }

        /// <summary>
        /// Raised by SetCanApply and by InitializeProgress.
        /// </summary>
        public delegate void CanApplyChangedEventHandler(Object sender, Boolean canApply);

        /// <summary>
        /// Occurs when can apply changed.
        /// </summary>
        public event CanApplyChangedEventHandler CanApplyChanged;

        /// <summary>
        /// Raises the <seealso cref="CanApplyChanged"/> event.
        /// </summary>
        protected void OnCanApplyChanged(Boolean canApply)
        {
            CanApplyChangedEventHandler handler = this.CanApplyChanged;
            if (handler != null)
            {
                handler(this, canApply);
            }
        }

        /// <summary>
        /// Raised by SetCanExit, InitializeProgress and ProgressCompleted.
        /// </summary>
        public delegate void CanExitChangedEventHandler(Object sender, Boolean canExit);

        /// <summary>
        /// Occurs when can exit changed.
        /// </summary>
        public event CanExitChangedEventHandler CanExitChanged;

        /// <summary>
        /// Raises the <seealso cref="CanExitChanged"/> event.
        /// </summary>
        protected void OnCanExitChanged(Boolean canExit)
        {
            CanExitChangedEventHandler handler = this.CanExitChanged;
            if (handler != null)
            {
                handler(this, canExit);
            }
        }
        #endregion events
    }
}
