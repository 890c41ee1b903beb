using Velvenor.ZenveVik.Management.Common.Software;

namespace Velvenor.ZenveVik.Management.Core
{
    /// <summary>
    /// Describes one software assignment change for logging. Only the collection ID matching the
    /// action is expected to be relevant.
    /// </summary>
    public class SoftwareAssignmentLogData
    {
        /// <summary>
        /// Software action: Install, Uninstall
        /// </summary>
        public SoftwareAction SoftwareAction { get; set; }

        /// <summary>
        /// Software in display form, i.e. Adobe Acrobat X
        /// </summary>
        public string SoftwareLabel { get; set; }

        /// <summary>
        /// Software key as display name, i.e. Adobe Acrobat
        /// </summary>
        public string SoftwareKeyDisplayName { get; set; }

        /// <summary>
        /// SCCM Install collection ID, i.e. "SWI_MSOffice"
        /// </summary>
        public string InstallCollectionID { get; set; }

        /// <summary>
        /// SCCM Uninstall collection ID, i.e. "SWU_AdobeReader9"
        /// </summary>
        public string UninstallCollectionID { get; set; }
    }
}
