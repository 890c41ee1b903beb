/*
 * Shows Windows Update state for one device. Index gathers device info, compliance data and scan
 * data into one view model, and ListWindowsUpdates feeds the page's update grid. The FilterMode in
 * the grid request picks which WindowsUpdateStateManager list is loaded, and Kendo then applies
 * the grid's paging, sorting and filtering to it. Both actions are paired with the Device_Index
 * permission.
 */
using Kendo.Mvc.UI;
using Kendo.Mvc.Extensions;
using Velvenor.ZenveVik.Management.Webpage.Helpers;
using Velvenor.ZenveVik.Management.Webpage.Models;
using Velvenor.ZenveVik.Management.Webpage.Models.Managers;
using Velvenor.ZenveVik.Management.Webpage.Models.ViewModels;
using System;
using System.Collections.Generic;
using System.Web.Mvc;

namespace Velvenor.ZenveVik.Management.Webpage.Areas.UserDevice.Controllers
{
    public class WindowsUpdateDetailStateController : ZenveVikController
    {
        private const string ActionIndex = "Index";
        private const string ActionListWindowsUpdates = "ListWindowsUpdates";

        // GET: UserDevice/WindowsUpdateDetailState/Index/5
        public ActionResult Index(int deviceID)
        {
            // Three separate manager calls, each keyed by deviceID against the same server, fill
            // the view model.
            DeviceInfo deviceInfo = DeviceManager.GetDeviceInfo(deviceID, this.ZenveVikServer);
            WindowsUpdateComplianceData complianceData = WindowsUpdateStateManager.GetWindowsUpdateComplianceData(deviceID, this.ZenveVikServer);
            WindowsUpdateScanData scanData = WindowsUpdateStateManager.GetWindowsUpdateScanData(deviceID, this.ZenveVikServer);
            WindowsUpdateStateViewModel model = new WindowsUpdateStateViewModel()
            {
                DeviceInfo = deviceInfo,
                ComplianceData = complianceData,
                ScanData = scanData
            };
            return View(model);
        }

        // POST: UserDevice/WindowsUpdateDetailState/ListWindowsUpdates
        public ActionResult ListWindowsUpdates([DataSourceRequestAttribute] DataSourceRequest request, int deviceID, FilterMode filterMode)
        {
            ICollection<WindowsUpdateData> result = null;
            // Each FilterMode value selects one manager list. For example, filterMode 1 maps to
            // DeployedNotInstalledUpdates and loads updates deployed to the device but not
            // installed.
            switch (filterMode)
            {
                case FilterMode.InstalledUpdates:
                    result = WindowsUpdateStateManager.ListWindowsUpdatesInstalled(deviceID, this.ZenveVikServer);
                    break;
                case FilterMode.DeployedNotInstalledUpdates:
                    result = WindowsUpdateStateManager.ListWindowsUpdatesDeployedNotInstalled(deviceID, this.ZenveVikServer);
                    break;
                case FilterMode.NotDeployedNotInstalledUpdates:
                    result = WindowsUpdateStateManager.ListWindowsUpdatesNotDeployedNotInstalled(deviceID, this.ZenveVikServer);
                    break;
            }
            return Json(result.ToDataSourceResult(request));
        }

        /// <summary>
        /// Numbering starts at 0, so the three modes are 0, 1 and 2. MVC model binding accepts
        /// either those numbers or the member names from the request.
        /// </summary>
        public enum FilterMode
        {
            InstalledUpdates = 0,
            DeployedNotInstalledUpdates,
            NotDeployedNotInstalledUpdates
        }

        /// <summary>
        /// Both actions map to Device_Index, the same key used for the device pages, so no separate
        /// Windows Update permission is involved.
        /// </summary>
        protected override IEnumerable<KeyValuePair<String, String>> GetControllerPermissions()
        {
            return new List<KeyValuePair<string, string>>()
            {
                //Page
                new KeyValuePair<string, string>(ActionIndex, "Device_Index"),
                new KeyValuePair<string, string>(ActionListWindowsUpdates, "Device_Index")
            };
        }
    }
}
