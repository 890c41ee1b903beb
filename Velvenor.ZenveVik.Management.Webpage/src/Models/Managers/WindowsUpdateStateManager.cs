/*
 * Static pass-through methods that read Windows update state for one device from the server's
 * WindowsUpdateManager and convert each result into its view model. The three list methods differ
 * only in the WindowsUpdateDataFilter they hand to one shared private helper: installed, deployed
 * but not installed, and not deployed and not installed. Nothing is cached between calls.
 */
using System.Collections.Generic;
using System.Linq;
using Velvenor.ZenveVik.Management.Common;
using Velvenor.ZenveVik.Management.Common.WindowsUpdates;
using Velvenor.ZenveVik.Management.Webpage.Models.ViewModels;

namespace Velvenor.ZenveVik.Management.Webpage.Models.Managers
{
    public static class WindowsUpdateStateManager
    {
        public static WindowsUpdateComplianceData GetWindowsUpdateComplianceData(int deviceID, IZenveVikServer zenveVikServer)
        {
            return WindowsUpdateComplianceData.ConvertFromServiceObject(zenveVikServer.WindowsUpdateManager.GetWindowsUpdateComplianceData(deviceID));
        }

        public static WindowsUpdateScanData GetWindowsUpdateScanData(int deviceID, IZenveVikServer zenveVikServer)
        {
            return WindowsUpdateScanData.ConvertFromServiceObject(zenveVikServer.WindowsUpdateManager.GetWindowsUpdateScanData(deviceID));
        }

        public static ICollection<WindowsUpdateData> ListWindowsUpdatesInstalled(int deviceID, IZenveVikServer zenveVikServer)
        {
            // Each public list method only picks the filter, while the query and the conversion
            // live in ListWindowsUpdateDataItems.
            return ListWindowsUpdateDataItems(deviceID, WindowsUpdateDataFilter.Installed, zenveVikServer);
        }

        public static ICollection<WindowsUpdateData> ListWindowsUpdatesDeployedNotInstalled(int deviceID, IZenveVikServer zenveVikServer)
        {
            return ListWindowsUpdateDataItems(deviceID, WindowsUpdateDataFilter.DeployedNotInstalled, zenveVikServer);
        }

        public static ICollection<WindowsUpdateData> ListWindowsUpdatesNotDeployedNotInstalled(int deviceID, IZenveVikServer zenveVikServer)
        {
            return ListWindowsUpdateDataItems(deviceID, WindowsUpdateDataFilter.NotDeployedNotInstalled, zenveVikServer);
        }

        private static ICollection<WindowsUpdateData> ListWindowsUpdateDataItems(int deviceID, WindowsUpdateDataFilter filter, IZenveVikServer zenveVikServer)
        {
            // The server's items are converted one by one and collected with ToList, so the result
            // can be returned as an ICollection.
            var updates = zenveVikServer.WindowsUpdateManager.ListWindowsUpdateDataItems(deviceID, filter).Select(x => WindowsUpdateData.ConvertFromServiceObject(x)).ToList();
            updates.ForEach(i => i.UpdateGroupNames.OrderBy(u => u));
            return updates;
        }
    }
}
