/*
 * Declares Windows update queries: compliance entries across devices, plus a scan entry and
 * installed or uninstalled update data for each device name.
 */
using System.Collections.Generic;

namespace Velvenor.ZenveVik.Management.Sccm
{
    public interface ISccmWindowsUpdateManager
    {
        ICollection<WindowsUpdateComplianceEntry> ListWindowsUpdateComplianceEntries();

        WindowsUpdateScanEntry GetWindowsUpdateScanEntry(string deviceName);

        ICollection<WindowsUpdateDataEntry> ListInstalledWindowsUpdateDataEntries(string deviceName);

        /// <summary>
        /// Uninstalled updates are split by whether they are deployed; this call returns only those
        /// that are not deployed.
        /// </summary>
        ICollection<WindowsUpdateDataEntry> ListUninstalledNotDeployedWindowsUpdateDataEntries(string deviceName);

        ICollection<WindowsUpdateDataEntry> ListUninstalledDeployedWindowsUpdateDataEntries(string deviceName);
    }
}
