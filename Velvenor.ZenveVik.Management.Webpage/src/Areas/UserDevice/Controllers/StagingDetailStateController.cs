/*
 * Shows the staging progress of one device. Index loads the device info and the staging summary
 * state into a view model for the page. ListStagingDetailState feeds the step grid through
 * ToDataSourceResult. GetSummaryStateView renders the summary partial alone, so the summary can be
 * reloaded without the whole page. All three actions require Device_Index.
 */
using System;
using System.Collections.Generic;
using System.Web.Mvc;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using Velvenor.ZenveVik.Management.Webpage.Areas.UserDevice.Models.ViewModels.StagingDetailState;
using Velvenor.ZenveVik.Management.Webpage.Helpers;
using Velvenor.ZenveVik.Management.Webpage.Models;
using Velvenor.ZenveVik.Management.Webpage.Models.Managers;

namespace Velvenor.ZenveVik.Management.Webpage.Areas.UserDevice.Controllers {
    public class StagingDetailStateController : ZenveVikController {

        #region ActionNames
        private const string ActionIndex = "Index";
        private const string ActionListStagingDetailState = "ListStagingDetailState";
        private const string ActionGetSummaryStateView = "GetSummaryStateView";
        #endregion

        public ActionResult Index(int deviceID) {
            DeviceInfo deviceInfo = DeviceManager.GetDeviceInfo(deviceID, ZenveVikServer);
            // GetSummaryStateView makes this same call, so the initial page and a reloaded summary
            // show the same data.
            StagingSummaryStateInfo stagingSummaryStateInfo = StagingStateManager.GetSummaryState(deviceID, ZenveVikServer);

            StagingDetailStateViewModel viewModel = new StagingDetailStateViewModel {
                DeviceInfo = deviceInfo,
                StagingSummaryStateInfo = stagingSummaryStateInfo
            };

            return View(viewModel);
        }

        public ActionResult ListStagingDetailState([DataSourceRequest] DataSourceRequest request, int deviceID) {
            // All step states are fetched, and the grid request pages and sorts them in memory.
            ICollection<StagingStepStateInfo> states = StagingStateManager.GetStepStates(deviceID, ZenveVikServer);

            return Json(states.ToDataSourceResult(request));
        }

        public ActionResult GetSummaryStateView(int deviceID) {
            StagingSummaryStateInfo state = StagingStateManager.GetSummaryState(deviceID, ZenveVikServer);

            return PartialView("PVSummaryState", state);
        }

        protected override IEnumerable<KeyValuePair<string, string>> GetControllerPermissions() {
            return new List<KeyValuePair<string, string>> {
                new KeyValuePair<string, string>(ActionIndex, "Device_Index"),
                new KeyValuePair<string, string>(ActionListStagingDetailState, "Device_Index"),
                new KeyValuePair<string, string>(ActionGetSummaryStateView, "Device_Index")  
            };
        }
    }
}
