/*
 * Backs the start page with the service and web application packages from the bundle and the
 * action each one is set to take. Initialize copies both packages. When one is already present,
 * obsolete, or being upgraded or updated while the other is absent with no related operation, it
 * sets the absent one's action to None. The resulting actions go into ServicePackageAction and
 * WebPackageAction, whose setters call Validate for the RequireDifferentValuesInGroup rule they
 * share. A command opens the prerequisites documentation in a separate process.
 */
using System;
using System.Diagnostics;
using System.Windows.Input;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using Velvenor.ZenveVik.Management.ZenveVikBA.Framework;
using Velvenor.ZenveVik.Management.ZenveVikBA.Models;

namespace Velvenor.ZenveVik.Management.ZenveVikBA.ViewModels
{
    public class StartPageViewModel : ViewModelBase
    {
        #region Private Fields

        private ServicePackage _servicePackage;
        private WebApplicationPackage _webPackage;
        private bool _canOpenPrerequisitesPage;
        private RelayCommand _openPrerequisitesPageCommand;
        private PackageAction _servicePackageAction;
        private PackageAction _webPackageAction;
        #endregion Private Fields        

        #region Constructors

        public StartPageViewModel()
        {
            // The prerequisites command is enabled from the start, and this class never disables
            // it.
            _canOpenPrerequisitesPage = true;
        }
        #endregion Constructors

        #region Properties

        public ServicePackage ServicePackage
        {
            get
            {
                return _servicePackage;
            }
            // The setter is private, so only Initialize replaces the packages, raising a change
            // notice for each one.
            private set
            {
                _servicePackage = value;
                OnPropertyChanged(() => ServicePackage);                
            }
        }

        public WebApplicationPackage WebPackage
        {
            get
            {
                return _webPackage;
            }
            private set
            {
                _webPackage = value;
                OnPropertyChanged(() => WebPackage);                
            }
        }

        #endregion Properties

        #region Methods

        public override void Initialize(Bundle bundle)
        {
            ZenveVikBundle zenveVikBundle = (ZenveVikBundle)bundle;
            ServicePackage = zenveVikBundle.ServicePackage;
            WebPackage = zenveVikBundle.WebPackage;

            // Example: service CurrentState Present and web CurrentState Absent with Operation
            // None give the web package Action None, so only the installed product keeps its
            // action. The else branch mirrors this with the roles swapped, and when neither
            // condition holds both actions stay as the bundle set them.
            if (
                    (
                        ServicePackage.CurrentState == PackageState.Present ||
                        ServicePackage.CurrentState == PackageState.Obsolete ||
                        ServicePackage.Operation == RelatedOperation.MajorUpgrade ||
                        ServicePackage.Operation == RelatedOperation.MinorUpdate
                    )
                    &&
                    (
                        WebPackage.CurrentState == PackageState.Absent &&
                        WebPackage.Operation == RelatedOperation.None
                    )
                )
            {
                // Setting a property on the returned object compiles only for a reference type, so
                // this writes Action on the bundle's own package object.
                WebPackage.Action = PackageAction.None;
            }
            else if
                (
                    (
                        WebPackage.CurrentState == PackageState.Present ||
                        WebPackage.CurrentState == PackageState.Obsolete ||
                        WebPackage.Operation == RelatedOperation.MajorUpgrade ||
                        WebPackage.Operation == RelatedOperation.MinorUpdate
                    )
                    &&
                    (
                        ServicePackage.CurrentState == PackageState.Absent &&
                        ServicePackage.Operation == RelatedOperation.None
                    )
                )
            {
                ServicePackage.Action = PackageAction.None;
            }

            // The service action is assigned first, so its Validate call still sees the previous
            // WebPackageAction; the second assignment validates the final pair.
            ServicePackageAction = ServicePackage.Action;
            WebPackageAction = WebPackage.Action;
        }
 #endregion Methods

        #region Changes
        /// <summary>
        /// Starts a new process aimed at a fixed web address instead of a program path; nothing is
        /// returned or waited for.
        /// </summary>
        private void OpenPrerequisitesPage()
        {
            System.Diagnostics.Process process = new System.Diagnostics.Process();
            process.StartInfo = new System.Diagnostics.ProcessStartInfo(@"http://docs.example/userdevice/installation/install.html");
            process.Start();
        }


        #region CanOpenPrerequisitesPage
        public bool CanOpenPrerequisitesPage
        {
            get 
            { 
                return _canOpenPrerequisitesPage; 
            }
            set
            {
                _canOpenPrerequisitesPage = value;
                // Tells an already built command to query can-execute again; before the command
                // property is first read there is nothing to notify.
                if(_openPrerequisitesPageCommand!=null){_openPrerequisitesPageCommand.RaiseCanExecuteChanged();}
            }
        }

        #region OpenPrerequisitesPageCommand
        public ICommand OpenPrerequisitesPageCommand
        {
            get
            {
                if (_openPrerequisitesPageCommand == null)
                {
                    _openPrerequisitesPageCommand = new RelayCommand(
                        param => this.OpenPrerequisitesPage(),
                        param => this.CanOpenPrerequisitesPage);
                }
                return _openPrerequisitesPageCommand;
            }
        }
        #endregion
        #endregion

        #region ServicePackageAction
        /// <summary>
        /// Both action properties use the "PackageAction" group and the value PackageAction.None in
        /// this attribute. Each setter calls the parameterless Validate rather than
        /// ValidateProperty, because the rule ties the two properties together.
        /// </summary>
        [RequireDifferentValuesInGroup("PackageAction", PackageAction.None)]
        public PackageAction ServicePackageAction
        {
            get
            {
                return _servicePackageAction;
            }
            set
            {
                _servicePackageAction = value;
                OnPropertyChanged(() => ServicePackageAction);
                Validate();

            }
        }
        #endregion

        #region WebPackageAction
        [RequireDifferentValuesInGroup("PackageAction", PackageAction.None)]
        public PackageAction WebPackageAction
        {
            get
            {
                return _webPackageAction;
            }
            set
            {
                _webPackageAction = value;
                OnPropertyChanged(() => WebPackageAction);
                Validate();
            }
        }
        #endregion
        #endregion Changes
    }
}
