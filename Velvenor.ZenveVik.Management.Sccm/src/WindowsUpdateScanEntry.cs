/*
 * Records a device's most recent update scan: when it ran, its state, the last status message, the
 * agent version and the scan package used.
 */
namespace Velvenor.ZenveVik.Management.Sccm
{
    using System;

    public class WindowsUpdateScanEntry
    {
        public WindowsUpdateScanEntry()
        {

        }

        public DateTime LastScanTime { get; set; }

        public WindowsUpdateScanState LastScanState { get; set; }

        /// <summary>
        /// Null when no status message is recorded.
        /// </summary>
        public int? LastStatusMessageID { get; set; }

        public string LastStatusMessageName { get; set; }

        public string LastWuaVersion { get; set; }

        public string LastScanPackageLocation { get; set; }

        public int? LastScanPackageVersion { get; set; }
    }
}
