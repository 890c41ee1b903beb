/*
 * Gathers the service account and the database server and name for the service, and checks that
 * database through a Database object. Initialize loads the values from the bundle's service
 * package, but only until a validation has completed; after that it keeps the user's edits. Each
 * change to DbServer or DbName runs DbConfigChanged. This reports through CanValidateDbChanged
 * whether both fields are filled and resets DbIsValid, which carries MustBeTrue and becomes true
 * only through a passing validation. ValidateDb locks the inputs, hooks the Database events and
 * starts the check. The completion handler unhooks the events, stores the result and passes start
 * and finish on through this class's own events.
 */
using System.ComponentModel.DataAnnotations;
using System.Windows.Input;
using Velvenor.ZenveVik.Management.ZenveVikBA.Framework;
using Velvenor.ZenveVik.Management.ZenveVikBA.Models;

namespace Velvenor.ZenveVik.Management.ZenveVikBA.ViewModels
{
    public class ServiceConfigPageViewModel : ViewModelBase
    {
        #region Private Fields

        /// <summary>
        /// Created on the first ValidateDb call and reused by later calls.
        /// </summary>
        private Database _database;
        /// <summary>
        /// Set after any completed validation, whether it passed or failed; from then on Initialize
        /// leaves the fields untouched.
        /// </summary>
        private bool wasValidated;
        private PackageAction _servicePackageAction;
        private string _serviceUser;
        private string _dbServer;
        private string _dbName;
        private bool _dbIsValid;
        private string _dbValidationMessage;
        private SetupTaskState _dbValidationState;
        private bool _canChangeDbConfig;
        private bool _canValidateDb;
        private RelayCommand _validateDbCommand;
        #endregion Private Fields

        #region Constructors
        //constructor
        public ServiceConfigPageViewModel()
        {
            //The the update status query must return false on the first run to enable validation
            DbTaskIsUpdate = false;

            wasValidated = false;
            // Inputs stay editable and validation can be requested until ValidateDb runs.
            _canChangeDbConfig = true;
            _canValidateDb = true;
            _dbValidationState = SetupTaskState.None;
        }
        #endregion Constructors

        #region Methods

        public override void Initialize(Bundle bundle)
        {
            if (!wasValidated)
            {
                ZenveVikBundle zenveVikBundle = (ZenveVikBundle)bundle;
                _servicePackageAction = zenveVikBundle.ServicePackage.Action;
                ServiceUser = zenveVikBundle.ServicePackage.SvcUserName;
                // With no service database server stored, the CM database server is used, so both
                // databases default to the same server.
                DbServer = zenveVikBundle.ServicePackage.ZenveVikDbServerName;
                if (string.IsNullOrEmpty(DbServer))
                {
                    DbServer = zenveVikBundle.ServicePackage.CmDbServerName;
                }

                // DbServer is set first, so on a first run its DbConfigChanged call sees DbName
                // still null and reports that validation cannot run. The DbName set that follows
                // reports again with both values filled.
                DbName = zenveVikBundle.ServicePackage.ZenveVikDbName;
                if (string.IsNullOrEmpty(DbName))
                {
                    try
                    {
                        // The part after the first underscore of the management database name
                        // becomes the suffix, so "CM_ABC" gives "ZenveVik_ABC". With no underscore
                        // or a null name the index or call throws, and the fallback below is used.
                        DbName = "ZenveVik_" + zenveVikBundle.ServicePackage.CmDbName.Split('_')[1];
                    }
                    catch
                    {
                        DbName = "ZenveVik_SITECODE";
                    }

                }
            }
        }

        #endregion Methods

        #region Properties

        #region ServiceUser        
        public string ServiceUser
        {
            get
            {
                return _serviceUser;
            }
            set
            {
                _serviceUser = value;
                OnPropertyChanged(() => ServiceUser);
                ValidateProperty(value, "ServiceUser");
            }
        }
        #endregion

        #region DbServer
        [Required]
        public string DbServer
        {
            get
            {
                return _dbServer;
            }
            set
            {
                _dbServer = value;
                // Runs before the change notice and validation, so any edit clears DbIsValid and
                // forces a new validation, even one that restores the previous value.
                DbConfigChanged();
                OnPropertyChanged(() => DbServer);
                ValidateProperty(value, "DbServer");
            }
        }
        #endregion

        #region DbName
        [Required]
        public string DbName
        {
            get
            {
                return _dbName;
            }
            set
            {
                _dbName = value;
                DbConfigChanged();
                OnPropertyChanged(() => DbName);
                ValidateProperty(value, "DbName");
            }
        }

        private void DbConfigChanged()
        {            
            // True only when both server and name are non-empty. Listeners receive this value, but
            // CanValidateDb itself is not changed here.
            OnCanValidateDbChanged(!string.IsNullOrEmpty(DbServer) && !string.IsNullOrEmpty(DbName));
            // Any edit cancels an earlier successful check, because that check applied to the old
            // server and name.
            DbIsValid = false;
        }

        /// <summary>
        /// Filled from the isUpdate flag of the last completed validation; it stays false until one
        /// completes.
        /// </summary>
        public bool DbTaskIsUpdate { get; set; }
        #endregion

        #region DbIsValid
        [MustBeTrue]
        public bool DbIsValid
        {
            get
            {
                return _dbIsValid;
            }
            set
            {
                _dbIsValid = value;
                OnPropertyChanged(() => DbIsValid);
                ValidateProperty(value, "DbIsValid");
            }
        }
        #endregion

        #region DbValidationMessage
        public string DbValidationMessage
        {
            get
            {
                return _dbValidationMessage;
            }
            set
            {
                _dbValidationMessage = value;
                OnPropertyChanged(() => DbValidationMessage);
            }
        }
        #endregion

        #region DbValidationState        
        public SetupTaskState DbValidationState
        {
            get
            {
                return _dbValidationState;
            }
            set
            {                
                _dbValidationState = value;
                OnPropertyChanged(() => DbValidationState);
            }
        }
        #endregion

        #region CanChangeDbConfig
        public bool CanChangeDbConfig
        {
            get
            {
                return _canChangeDbConfig;
            }
            set
            {
                _canChangeDbConfig = value;
                OnPropertyChanged(() => CanChangeDbConfig);
            }
        }

        #endregion

        #endregion Properties

        #region Changes


        #region ValidateDb
        public void ValidateDb()
        {
            if (_database == null)
            {
                _database = new Database();
            }

            // Inputs bound to CanChangeDbConfig are locked while the check runs and unlocked in
            // the completion handler, so the server and name under test stay fixed.
            CanChangeDbConfig = false;
            DbValidationMessage = "Validating database configuration...";
            DbValidationState = SetupTaskState.InProgress;

            // Handlers are attached on each call and detached again when the check completes. They
            // are attached before Validate, so a start or completion raised during that call is
            // still caught.
            _database.DatabaseValidationStarted += new Database.DatabaseValidationStartedEventHandler(_database_DatabaseValidationStarted);
            _database.DatabaseValidationCompleted += new Database.DatabaseValidationCompletedEventHandler(_database_DatabaseValidationCompleted);
            _database.Validate(DbServer, DbName);
        }

        void _database_DatabaseValidationCompleted(object sender, bool isValid, bool isUpdate, string message)
        {
            // Removing a newly built delegate works because delegates compare equal when their
            // target and method match.
            _database.DatabaseValidationStarted -= new Database.DatabaseValidationStartedEventHandler(_database_DatabaseValidationStarted);
            _database.DatabaseValidationCompleted -= new Database.DatabaseValidationCompletedEventHandler(_database_DatabaseValidationCompleted);
            DbTaskIsUpdate = isUpdate;
            // The fields count as settled even after a failed check, so a later Initialize will
            // not overwrite them.
            wasValidated = true;
            DbIsValid = isValid;            
            DbValidationMessage = message;
            DbValidationState = isValid ? SetupTaskState.Completed : SetupTaskState.Error;
            CanChangeDbConfig = true;
            // Validation can be requested again only after a failure. After a success it stays off
            // until DbServer or DbName changes and DbConfigChanged reports again.
            OnCanValidateDbChanged(!DbIsValid);
            OnDatabaseValidationCompleted();
        }

        void _database_DatabaseValidationStarted(object sender)
        {
            // Reports validation as unavailable to listeners as soon as the Database object
            // starts, then passes the start on.
            OnCanValidateDbChanged(false);
            OnDatabaseValidationStarted();
        }
        #endregion


        #region CanValidateDb
        public bool CanValidateDb
        {
            get 
            { 
                return _canValidateDb; 
            }
            set
            {
                _canValidateDb = value;
                // Only a command that already exists is told to query its can-execute state again;
                // a command built later reads the current value anyway.
                if(_validateDbCommand != null){_validateDbCommand.RaiseCanExecuteChanged();}
            }
        }

        public ICommand ValidateDbCommand
        {
            get
            {
                if (_validateDbCommand == null)
                {
                    // Built once on first read; its can-execute check reads CanValidateDb, not the
                    // value sent with CanValidateDbChanged.
                    _validateDbCommand = new RelayCommand(
                        param => this.ValidateDb(),
                        param => this.CanValidateDb);
                }
                return _validateDbCommand;
            }
        }

        public event CanValidateDbChangedEventHandler CanValidateDbChanged; 

        public delegate void CanValidateDbChangedEventHandler(object sender, bool canValidateDbChanged);
        /// <summary>
        /// Raises CanValidateDbChanged with the given flag and this view model as sender; with no
        /// subscribers nothing happens.
        /// </summary>
        protected void OnCanValidateDbChanged(bool canValidateDbChanged)
        {
            if (CanValidateDbChanged != null)
            { 
                CanValidateDbChanged(this, canValidateDbChanged); 
            }
        }
        #endregion

        #region steady library changes

        public event DatabaseValidationStartedEventHandler DatabaseValidationStarted;

        public delegate void DatabaseValidationStartedEventHandler(object sender);
        /// <summary>
        /// Passes the Database object's start signal on to this class's subscribers, with this view
        /// model as sender.
        /// </summary>
        protected void OnDatabaseValidationStarted()
        {
            if (DatabaseValidationStarted != null)
            { 
                DatabaseValidationStarted(this); 
            }
        }
        
        public event DatabaseValidationCompletedEventHandler DatabaseValidationCompleted;

        public delegate void DatabaseValidationCompletedEventHandler(object sender);
        /// <summary>
        /// Passes completion on to this class's subscribers only after every result property has
        /// been updated in the completion handler.
        /// </summary>
        protected void OnDatabaseValidationCompleted()
        {
            if (DatabaseValidationCompleted != null)
            { 
                DatabaseValidationCompleted(this); 
            }
        }
        
        #endregion
        #endregion Changes
    }
}
