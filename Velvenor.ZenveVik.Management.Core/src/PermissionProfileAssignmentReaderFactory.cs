using System.Configuration;
using Velvenor.ZenveVik.Management.Common.Licensing;

namespace Velvenor.ZenveVik.Management.Core
{
    /// <summary>
    /// Creates the permission profile assignment reader for the licensed edition, from the same
    /// settings the server starts with.
    /// </summary>
    public static class PermissionProfileAssignmentReaderFactory
    {
        /// <summary>
        /// The Free edition reads only the built-in administrator profile; every other edition
        /// reads all profiles.
        /// </summary>
        public static IPermissionProfileAssignmentReader Create()
        {
            string licenseKey = ConfigurationManager.AppSettings["LicenseKey"];
            string dbConnectionString = ConfigurationManager.ConnectionStrings["ZenveVikEntities"].ConnectionString;

            var licenseInfo = LicenseReader.ReadLicenseKey(licenseKey, dbConnectionString);
            if (licenseInfo.EditionType == EditionType.Free)
            {
                return new FreePermissionProfileAssignmentReader(dbConnectionString);
            }

            return new PermissionProfileAssignmentReader(dbConnectionString);
        }
    }
}
