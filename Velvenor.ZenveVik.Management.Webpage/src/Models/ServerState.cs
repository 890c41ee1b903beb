/*
 * Carries the status figures shown for the server: license details, web application and service
 * versions, SCCM server, site and SQL names, and device and user counts. It has no logic of its
 * own. A caller fills each property, and each displayed property takes its label from a
 * NameStrings key through LocalizedDisplayName.
 */
using Velvenor.ZenveVik.Management.Lang;
using Velvenor.ZenveVik.Management.Lang.Resources;

namespace Velvenor.ZenveVik.Management.Webpage.Models
{
    public class ServerState
    {
        public ServerState() { }

        /// <summary>
        /// The constructor does not set this, so it stays null until the caller assigns it. Code
        /// that reads its members has to handle that case.
        /// </summary>
        public LicenseInfo LicenseInfo { get; set; }

        [LocalizedDisplayName("WEB_APPLICATION_VERSION", NameResourceType = typeof(NameStrings))]
        public string WebApplicationVersion { get; set; }

        [LocalizedDisplayName("SERVICE_VERSION", NameResourceType = typeof(NameStrings))]
        public string ServiceVersion { get; set; }

        [LocalizedDisplayName("SCCM_SERVER_NAME", NameResourceType = typeof(NameStrings))]
        public string SccmServerName { get; set; }

        [LocalizedDisplayName("SCCM_SITE_NAME", NameResourceType = typeof(NameStrings))]
        public string SccmSiteName { get; set; }

        [LocalizedDisplayName("SCCM_SITE_CODE", NameResourceType = typeof(NameStrings))]
        public string SccmSiteCode { get; set; }

        [LocalizedDisplayName("SQL_SERVER_NAME", NameResourceType = typeof(NameStrings))]
        public string SqlServerName { get; set; }

        [LocalizedDisplayName("SQL_DATABASE_NAME", NameResourceType = typeof(NameStrings))]
        public string SqlDatabaseName { get; set; }

        /// <summary>
        /// These are plain counts with no relation enforced between them. Nothing here checks that
        /// the managed counts stay within the totals.
        /// </summary>
        [LocalizedDisplayName("TOTAL_DEVICE_COUNT", NameResourceType = typeof(NameStrings))]
        public int NumberOfDevices { get; set; }

        [LocalizedDisplayName("MANAGED_DEVICE_COUNT", NameResourceType = typeof(NameStrings))]
        public int NumberOfManagedDevices { get; set; }

        [LocalizedDisplayName("NUMBER_OF_DEVICES_STAGING_IN_PROGRESS", NameResourceType = typeof(NameStrings))]
        public int NumberOfDevicesWithStagingInProgress { get; set; }

        [LocalizedDisplayName("NUMBER_OF_DEVICES_STAGING_ERRORS", NameResourceType = typeof(NameStrings))]
        public int NumberOfDevicesWithStagingErrors { get; set; }

        [LocalizedDisplayName("NUMBER_OF_DEVICES_NOT_SYNC", NameResourceType = typeof(NameStrings))]
        public int NumberOfDevicesNotSync { get; set; }

        [LocalizedDisplayName("NUMBER_OF_DEVICES_APP_ERRORS", NameResourceType = typeof(NameStrings))]
        public int NumberOfDevicesWithApplicationErrors { get; set; }

        [LocalizedDisplayName("TOTAL_USER_COUNT", NameResourceType = typeof(NameStrings))]
        public int NumberOfUsers { get; set; }

        [LocalizedDisplayName("MANAGED_USER_COUNT", NameResourceType = typeof(NameStrings))]
        public int NumberOfManagedUsers { get; set; }

        /// <summary>
        /// These four strings have no display attribute and no default value, so they are null
        /// until assigned. Each one pairs by name with one of the four device counts above.
        /// </summary>
        public string LinkDevicesWithStagingInProgress { get; set; }
        public string LinkDevicesWithStagingErrors { get; set; }
        public string LinkDevicesNotSync { get; set; }
        public string LinkDevicesWithApplicationErrors { get; set; }
    }
}
