using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace Velvenor.ZenveVik.Management.ZenveVikBA.Models
{
    /// <summary>
    /// The bundle as read from the manifest (BootstrapperApplicationData.xml) and the engine: its
    /// name, version and tag, the state of a related bundle found on detection, and its packages.
    /// </summary>
    public class Bundle
    {
        protected readonly XNamespace ManifestNamespace = "http://schemas.microsoft.com/wix/2010/BootstrapperApplicationData";

        public Bundle(XElement applicationData)
        {
            Packages = new List<Package>();
            GetBundleInformation(applicationData);
        }

        public List<Package> Packages { get; private set; }

        public string DisplayName { get; set; }

        public Version Version { get; set; }

        public string Tag { get; set; }

        public string InstalledProductCode { get; set; }

        public Version InstalledVersion { get; set; }

        public RelatedOperation Operation { get; set; }

        public RelationType RelationType { get; set; }

        /// <summary>
        /// Reads the bundle name from the WixBundleProperties element. Package is abstract, so the
        /// typed packages are added by the subclass.
        /// </summary>
        protected virtual void GetBundleInformation(XElement applicationData)
        {
            var bundleProperties = applicationData.Element(ManifestNamespace + "WixBundleProperties");
            if (bundleProperties != null && bundleProperties.Attribute("DisplayName") != null)
                DisplayName = bundleProperties.Attribute("DisplayName").Value;
        }

        /// <summary>
        /// Version and tag are the engine's built-in bundle variables; each package then reads its
        /// own variables.
        /// </summary>
        public void GetVariableValues(Engine engine)
        {
            if (engine.VersionVariables.Contains("WixBundleVersion"))
                Version = engine.VersionVariables["WixBundleVersion"];

            if (engine.StringVariables.Contains("WixBundleTag"))
                Tag = engine.StringVariables["WixBundleTag"];

            foreach (var package in Packages)
                package.GetVariableValues(engine);
        }

        /// <summary>
        /// Reads the settings of the installed packages from their config files, so the wizard
        /// starts from the values in use.
        /// </summary>
        public void DetectPackageSettings(Engine engine)
        {
            foreach (var package in Packages.Where(pkg => pkg.AnyVersionInstalled))
                package.DetectSettings(engine);
        }
    }
}
