/*
 * Bundle model that extends the base parsing by finding the service and web package elements in
 * the bootstrapper manifest by Package ID. It adds one typed model for each element to Packages,
 * and the two properties find them again there by the same IDs.
 */
using System.Linq;
using System.Xml.Linq;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace Velvenor.ZenveVik.Management.ZenveVikBA.Models
{
    public class ZenveVikBundle : Bundle
    {
        /// <summary>
        /// Hides the base member so the lookups below use the WiX bootstrapper application data
        /// namespace.
        /// </summary>
        private new readonly XNamespace ManifestNamespace = "http://schemas.microsoft.com/wix/2010/BootstrapperApplicationData";

        public ZenveVikBundle(XElement applicationData)
            : base(applicationData)
        {
        }

        public ServicePackage ServicePackage
        {
            get { return Packages.Where(pkg => pkg.ID == ServicePackage.PACKAGE_ID).Select(pkg => pkg).FirstOrDefault() as ServicePackage; }
        }

        public WebApplicationPackage WebPackage
        {
            get { return Packages.Where(pkg => pkg.ID == WebApplicationPackage.PACKAGE_ID).Select(pkg => pkg).FirstOrDefault() as WebApplicationPackage; }
        }

        protected override void GetBundleInformation(XElement applicationData)
        {
            base.GetBundleInformation(applicationData);

            // With no matching element, FirstOrDefault yields null, and that null is still added
            // to Packages.
            var servicePackage = applicationData.Descendants(ManifestNamespace + "WixPackageProperties").Where(pkg => pkg.Attribute("Package").Value == ServicePackage.PACKAGE_ID)
                .Select(pkg => new ServicePackage(pkg)).FirstOrDefault();

            var webPackage = applicationData.Descendants(ManifestNamespace + "WixPackageProperties").Where(pkg => pkg.Attribute("Package").Value == WebApplicationPackage.PACKAGE_ID)
                .Select(pkg => new WebApplicationPackage(pkg)).FirstOrDefault();

            Packages.Add(servicePackage);
            Packages.Add(webPackage);
        }
    }
}
