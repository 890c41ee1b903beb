/*
 * Holds the settings for reaching the CM side of the installation: whether it runs on this
 * machine, the WMI host and user name, and the CM database server and name. Initialize fills each
 * of these from the bundle's service package and supplies defaults where values are missing.
 * Setting CmIsInstalledOnSameComputer also switches the WMI form on or off, always to the opposite
 * value. The change command acts only when the option is now checked: it puts host and user back
 * to their local values and raises ResetCmWmiForm for the view.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Windows.Input;
using Velvenor.ZenveVik.Management.ZenveVikBA.Framework;
using Velvenor.ZenveVik.Management.ZenveVikBA.Models;

namespace Velvenor.ZenveVik.Management.ZenveVikBA.ViewModels
{
    public class ServiceCmConfigPageViewModel : ViewModelBase
    {
        #region Private Fields
        /// <summary>
        /// Mirrors the same-computer choice; its setter keeps _cmWmiFormEnabled at the opposite
        /// value.
        /// </summary>
        private bool _cmIsInstalledOnSameComputer;
        private string _cmWmiHostName;
        private string _cmWmiUserName;
        private string _cmDbServer;
        private string _cmDbName;
        private bool _cmWmiFormEnabled;
        #endregion Private Fields

        #region Constructors
        //constructor
        public ServiceCmConfigPageViewModel()
        {
            // The change command can run from the start; this class itself never sets the flag to
            // false.
            _canCmIsInstalledOnSameComputerChange = true;
            // The WMI form starts disabled, and Initialize then sets it through the
            // CmIsInstalledOnSameComputer setter.
            _cmWmiFormEnabled = false;
        }
        #endregion Constructors

        #region Methods

        public override void Initialize(Bundle bundle)
        {
            // The cast expects a ZenveVikBundle; a bundle of any other type throws
            // InvalidCastException here.
            ZenveVikBundle zenveVikBundle = (ZenveVikBundle)bundle;
            CmWmiHostName = zenveVikBundle.ServicePackage.CMWmiHostName;
            // A null host or "localhost" in any casing counts as local, so "LocalHost" is stored
            // as "localhost". An empty string is neither and takes the remote branch with the
            // stored user name.
            if (CmWmiHostName == null || CmWmiHostName.Equals("localhost", StringComparison.CurrentCultureIgnoreCase))
            {
                CmWmiHostName = "localhost";
                CmIsInstalledOnSameComputer = true;
                // Local access needs no WMI account, so the user name is cleared instead of being
                // read from the package.
                CmWmiUserName = "";
            }
            else
            {
                CmIsInstalledOnSameComputer = false;
                CmWmiUserName = zenveVikBundle.ServicePackage.CMWmiUserName;
            }

            // Null or empty database settings fall back to "localhost" and "CM_SITECODE", so both
            // Required properties start with a value.
            CmDbServer = zenveVikBundle.ServicePackage.CmDbServerName;
            if (string.IsNullOrEmpty(CmDbServer))
            {
                CmDbServer = "localhost";
            }
            CmDbName = zenveVikBundle.ServicePackage.CmDbName;
            if (string.IsNullOrEmpty(CmDbName))
            {
                CmDbName = "CM_SITECODE";
            }
        }

        #endregion Methods

        #region Properties
        
        #region CmIsInstalledOnSameComputer
        public bool CmIsInstalledOnSameComputer
        {
            get
            {
                return _cmIsInstalledOnSameComputer;
            }
            set
            {
                _cmIsInstalledOnSameComputer = value;
                // The change notice is raised before CmWmiFormEnabled changes, so listeners see
                // the checkbox update first and the form's enabled state second.
                OnPropertyChanged(() => CmIsInstalledOnSameComputer);
                // A local install disables the WMI inputs and a remote one enables them. This runs
                // on every set, including the sets made in Initialize.
                CmWmiFormEnabled = !_cmIsInstalledOnSameComputer;
            }
        }
        #endregion

        #region CmWmiHostName
        public string CmWmiHostName
        {
            get
            {
                return _cmWmiHostName;
            }
            set
            {
                _cmWmiHostName = value;
                OnPropertyChanged(() => CmWmiHostName);
                ValidateProperty(value, "CmWmiHostName");
            }
        }
        #endregion

        #region CmWmiUserName        
        public string CmWmiUserName
        {
            get
            {
                return _cmWmiUserName;
            }
            set
            {
                _cmWmiUserName = value;
                OnPropertyChanged(() => CmWmiUserName);
                ValidateProperty(value, "CmWmiUserName");
            }
        }
        #endregion

        #region CmDbServer

        /// <summary>
        /// Required marks the server as mandatory, and each set passes the new value to
        /// ValidateProperty under this property's name.
        /// </summary>
        [Required]
        public string CmDbServer
        {
            get
            {
                return _cmDbServer;
            }
            set
            {
                _cmDbServer = value;
                OnPropertyChanged(() => CmDbServer);
                ValidateProperty(value, "CmDbServer");
            }
        }
        #endregion

        #region CmDbName

        [Required]
        public string CmDbName
        {
            get
            {
                return _cmDbName;
            }
            set
            {
                _cmDbName = value;
                OnPropertyChanged(() => CmDbName);
                ValidateProperty(value, "CmDbName");
            }
        }
        #endregion

        #region CmWmiFormEnabled
        public bool CmWmiFormEnabled
        {
            get
            {
                return _cmWmiFormEnabled;
            }
            set
            {
                _cmWmiFormEnabled = value;
                OnPropertyChanged(() => CmWmiFormEnabled);
            }
        }
        #endregion        

        #endregion Properties

        #region Changes

        #region CmIsInstalledOnSameComputerChange

        private bool _canCmIsInstalledOnSameComputerChange;
        
        //handle CmIsInstalledOnSameComputerChange
        private RelayCommand _cmIsInstalledOnSameComputerChangeCommand;

        /// <summary>
        /// Runs after the checkbox has changed and acts only when it is now checked: the host
        /// returns to "localhost", the user is cleared, and then the reset event fires. Unchecking
        /// leaves the host and user as they were.
        /// </summary>
        public void CmIsInstalledOnSameComputerChange()
        {
            if (CmIsInstalledOnSameComputer)
            {
                CmWmiHostName = "localhost";
                CmWmiUserName = "";

                OnResetCmWmiForm();
            }
        }

        public bool CanCmIsInstalledOnSameComputerChange
        {
            get
            {
                return _canCmIsInstalledOnSameComputerChange;
            }
            set
            {
                _canCmIsInstalledOnSameComputerChange = value;
            }
        }

        public ICommand CmIsInstalledOnSameComputerChangeCommand
        {
            get
            {
                // The command is built on the first read and cached, so every binding shares one
                // command whose can-execute check reads CanCmIsInstalledOnSameComputerChange on
                // each query.
                if (_cmIsInstalledOnSameComputerChangeCommand == null)
                {
                    _cmIsInstalledOnSameComputerChangeCommand = new RelayCommand(
                        param => this.CmIsInstalledOnSameComputerChange(),
                        param => this.CanCmIsInstalledOnSameComputerChange);
                }
                return _cmIsInstalledOnSameComputerChangeCommand;
            }
        }

        #endregion

        #region OnResetCmWmiForm        
        
        //create an event so that the the view can react to it
        public event ResetCmWmiFormEventHandler ResetCmWmiForm;

        public delegate void ResetCmWmiFormEventHandler(object sender);

        protected void OnResetCmWmiForm()
        {
            // With no subscribers the event field is null and nothing is raised.
            if (ResetCmWmiForm != null)
            { ResetCmWmiForm(this); }
        }

        #endregion

        #endregion Changes
    }
}
