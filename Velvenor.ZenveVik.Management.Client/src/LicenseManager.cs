/*
 * Reads licence information through the WCF licence proxy, with any failure wrapped as an
 * EcmServerException.
 */
using Velvenor.ZenveVik.Management.Common.Licensing;
using Velvenor.ZenveVik.Management.Wcf;

namespace Velvenor.ZenveVik.Management.Client
{
    internal class LicenseManager : AbstractManager, ILicenseManager
    {
        private readonly IWcfLicenseManager manager;

        public LicenseManager(IWcfLicenseManager licenseManager)
        {
            manager = licenseManager;
        }

        public LicenseInfo GetLicenseInfo()
        {
            return ExecuteFunction(manager.GetLicenseInfo);
        }
    }
}
