/*
 * Describes one update as it applies to a device. It holds catalog data such as the name, vendor,
 * article and bulletin IDs, and info URL, along with classification, severity, state and whether
 * the update is deployed and installed.
 */
namespace Velvenor.ZenveVik.Management.Sccm
{
    using System;

    public class WindowsUpdateDataEntry
    {
        public WindowsUpdateDataEntry()
        {
        }

        public int ConfigurationItemID { get; set; }

        public string Name { get; set; }

        public string GroupName { get; set; }

        public string Vendor { get; set; }

        public string ArticleID { get; set; }

        public string BulletinID { get; set; }

        public string Description { get; set; }

        public string InfoUrl { get; set; }

        public WindowsUpdateDataClassification Classification { get; set; }

        public WindowsUpdateDataSeverity Severity { get; set; }

        /// <summary>
        /// Non-nullable, so an unset value is DateTime.MinValue.
        /// </summary>
        public DateTime DateReleasedOrRevised { get; set; }

        public DateTime LastStatusCheckTime { get; set; }

        /// <summary>
        /// Null means no error code is recorded, which differs from an error code of zero.
        /// </summary>
        public int? LastErrorCode { get; set; }

        public WindowsUpdateDataState State { get; set; }

        public bool Deployed { get; set; }

        public bool Installed { get; set; }

    }
}
