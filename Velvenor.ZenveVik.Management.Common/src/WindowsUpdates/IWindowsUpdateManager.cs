/*
 * Contract for Windows update data: the compliance overview takes no arguments, and the rest read
 * summary, compliance, scan or per-update data for one device ID.
 */
using System.Collections.Generic;

namespace Velvenor.ZenveVik.Management.Common.WindowsUpdates
{
    public interface IWindowsUpdateManager
    {
        WindowsUpdateComplianceInfo GetWindowsUpdateComplianceInfo();

        WindowsUpdateSummaryState GetWindowsUpdateSummaryState(int deviceID);

        WindowsUpdateComplianceData GetWindowsUpdateComplianceData(int deviceID);

        WindowsUpdateScanData GetWindowsUpdateScanData(int deviceID);

        /// <summary>
        /// The filter is a flags value, so combined bits such as DeployedNotInstalled can be
        /// passed.
        /// </summary>
        ICollection<WindowsUpdateData> ListWindowsUpdateDataItems(int deviceID, WindowsUpdateDataFilter filter);
    }
}
