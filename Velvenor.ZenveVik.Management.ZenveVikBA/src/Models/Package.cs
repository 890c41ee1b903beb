/*
 * Abstract model of one bundle package for the bootstrapper UI. The constructor reads ID and
 * display name from the manifest element. Version text, selectable actions and a default action
 * are then derived from the detected CurrentState and related Operation. Subclasses supply engine
 * variables and detected settings through the two abstract methods. The selection flags are all
 * computed from Action, so changing Action changes which tasks a subclass reports.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace Velvenor.ZenveVik.Management.ZenveVikBA.Models
{
    public abstract class Package
    {
        private PackageAction _action;
        private bool _wasRolledBack;

        public Package(XElement pkgData)
        {
            _wasRolledBack = false;
            GetPackageInformation(pkgData);
        }

        public string ID { get; set; }

        public string DisplayName { get; set; }

        public Version Version { get; set; }

        public string InstalledProductCode { get; set; }

        public Version InstalledVersion { get; set; }

        public string VersionMessage
        {
            get
            {
                if (CurrentState == PackageState.Obsolete ||
                    (CurrentState == PackageState.Absent &&
                    (Operation == RelatedOperation.MinorUpdate || Operation == RelatedOperation.MajorUpgrade)))
                    return InstalledVersion.ToString(4) + " currently installed";

                if (CurrentState == PackageState.Present)
                    return "Already installed";
                return "Not installed";
            }
        }

        public string InstallFolder { get; set; }

        public PackageState CurrentState { get; set; }

        public RequestState FutureState { get; set; }

        public RelatedOperation Operation { get; set; }

        public List<PackageAction> PossibleActions
        {
            get
            {
                // Each call builds a new list. An Absent package that an update replaces can only
                // be updated. A Present package can be uninstalled or left alone. An Obsolete one
                // can only be left alone.
                if (CurrentState == PackageState.Absent && (Operation == RelatedOperation.MinorUpdate || Operation == RelatedOperation.MajorUpgrade))
                    return new List<PackageAction>
                    {
                        PackageAction.Update
                    };
                else if (CurrentState == PackageState.Present)
                    return new List<PackageAction>
                    {
                        PackageAction.Uninstall,
                        PackageAction.None
                    };
                else if (CurrentState == PackageState.Obsolete)
                    return new List<PackageAction>
                    {
                        PackageAction.None
                    };
                // Every other case, such as a plain Absent or a Superseded package, offers Install
                // or None.
                return new List<PackageAction>
                {
                    PackageAction.Install,
                    PackageAction.None
                };
            }
        }

        public PackageAction Action
        {
            get
            {
                // The default is computed lazily while the field is Unknown, and a value set
                // through the setter is kept afterwards. For example, Absent with MajorUpgrade
                // becomes Update, and Present or Obsolete becomes None. Setting Unknown makes the
                // next read recompute the default.
                if (_action == PackageAction.Unknown)
                    if (CurrentState == PackageState.Absent && (Operation == RelatedOperation.MinorUpdate || Operation == RelatedOperation.MajorUpgrade))
                        _action = PackageAction.Update;
                    else if (CurrentState == PackageState.Present || CurrentState == PackageState.Obsolete)
                        _action = PackageAction.None;
                    else
                        _action = PackageAction.Install;
                return _action;
            }
            set { _action = value; }
        }

        public bool WasRolledBack
        {
            get { return _wasRolledBack; }
            set { _wasRolledBack = value; }
        }

        public bool AnyVersionInstalledOrSelectedForInstallation
        {
            get { return AnyVersionInstalled || SelectedForInstallation; }
        }

        public bool SelectedForInstallation
        {
            get { return Action == PackageAction.Install || Action == PackageAction.Update; }
        }

        public bool AnyVersionInstalled
        {
            // Superseded counts as installed here, although PossibleActions treats it like an
            // absent package.
            get { return CurrentState == PackageState.Present || CurrentState == PackageState.Obsolete || CurrentState == PackageState.Superseded; }
        }

        public bool SelectedForInstallationOrUninstallation
        {
            get { return Action == PackageAction.Install || Action == PackageAction.Update || Action == PackageAction.Uninstall; }
        }

        private void GetPackageInformation(XElement pkgData)
        {
            // The element must carry both attributes; otherwise Attribute returns null and the
            // constructor throws.
            ID = pkgData.Attribute("Package").Value;
            DisplayName = pkgData.Attribute("DisplayName").Value;
        }

        /// <summary>
        /// Subclasses read CurrentConfigLocation here, which DetectSettings then opens, so this
        /// must be called first.
        /// </summary>
        public abstract void GetVariableValues(Engine engine);

        public abstract void DetectSettings(Engine engine);
    }
}
