/*
 * Shows software deployment state for one device or one user. IndexDevice and IndexUser load the
 * resource and its user-device relations into a view model. The grid endpoints then return the
 * deployment states of a chosen relation and the incomplete assignment states of a resource,
 * shaped by Kendo's ToDataSourceResult. ListDeploymentTypeStates fetches deployment-type states
 * and has the manager turn them into a tab strip model. Reset and Delete act on a single
 * assignment state by id and return the manager's RequestResultViewModel as JSON.
 */
using System.Collections.Generic;
using System.Web.Mvc;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using Velvenor.ZenveVik.Management.Webpage.Areas.UserDevice.Models.ViewModels.SoftwareDetailState;
using Velvenor.ZenveVik.Management.Webpage.Helpers;
using Velvenor.ZenveVik.Management.Webpage.Models;
using Velvenor.ZenveVik.Management.Webpage.Models.Managers;
using Velvenor.ZenveVik.Management.Webpage.Models.ViewModels;

namespace Velvenor.ZenveVik.Management.Webpage.Areas.UserDevice.Controllers {
    public class SoftwareDetailStateController : ZenveVikController {

        #region ActionNames
        /// <summary>
        /// The constants key the permission list below and must match the action method names.
        /// </summary>
        private const string ActionIndexDevice = "IndexDevice";
        private const string ActionIndexUser = "IndexUser";
        private const string ActionListSoftwareStatesByRelation = "ListSoftwareStatesByRelation";
        private const string ActionListDeploymentTypeStates = "ListDeploymentTypeStates";
        private const string ActionGetSoftwareStatesViewByRelation = "GetSoftwareStatesViewByRelation";
        private const string ActionListIncompleteSoftwareAssignmentStates = "ListIncompleteSoftwareAssignmentStates";
        private const string ActionResetSoftwareAssignmentState = "ResetSoftwareAssignmentState";
        private const string ActionDeleteSoftwareAssignmentState = "DeleteSoftwareAssignmentState";
        #endregion

        public ActionResult IndexDevice(int deviceID) {
            // The device is loaded first, because its resource info is what the relation lookup
            // takes; IndexUser makes the same call with a user's resource info.
            DeviceInfo device = DeviceManager.GetDeviceInfo(deviceID, ZenveVikServer);
            ICollection<UserDeviceRelation> relations = SoftwareStateManager.GetUserDeviceRelations(device.GetResourceInfo(), ZenveVikServer);

            // The device and its relations go together into the view model for the page.
            IndexDeviceViewModel viewModel = new IndexDeviceViewModel(device, relations);
             
            return View(viewModel);
        }

        public ActionResult IndexUser(int userID) {
            // This mirrors IndexDevice for a user, using the same relation lookup.
            User user = UserManager.GetUser(userID, ZenveVikServer);
            ICollection<UserDeviceRelation> relations = SoftwareStateManager.GetUserDeviceRelations(user.GetResourceInfo(), ZenveVikServer);

            IndexUserViewModel viewModel = new IndexUserViewModel(user, relations);
            
            return View(viewModel);
        }

        /// <summary>
        /// A relation is identified by the device id and name, the user id and name, and the
        /// primary flag; all of them are forwarded unchanged.
        /// </summary>
        public ActionResult ListSoftwareStatesByRelation([DataSourceRequest] DataSourceRequest request, int deviceID, string deviceName, int userID, string userName, bool isPrimary) {
            ICollection<SoftwareDeploymentStateInfo> states = SoftwareStateManager.GetSoftwareDeploymentStates(deviceID, deviceName, userID, userName, isPrimary, ZenveVikServer);
            
            return Json(states.ToDataSourceResult(request));
        }

        [HttpPost]
        public ActionResult ListDeploymentTypeStates(DeploymentTypeStateRequestModel requestData) {
            // Data is fetched first, then the manager builds the tab strip from it and receives
            // this controller as well.
            ICollection<SoftwareDeploymentDTState> deploymentTypeStates = SoftwareStateManager.GetDeploymentTypeStates(requestData, ZenveVikServer);
            var viewModel = SoftwareStateManager.GenerateDeploymentTypeStatesTabStrip(deploymentTypeStates, this);

            // The JSON is returned without AllowGet, which fits the HttpPost restriction.
            return Json(viewModel);
        }

        /// <summary>
        /// No user id is taken here; the relation is built only from the query values, without a
        /// server lookup.
        /// </summary>
        public ActionResult GetSoftwareStatesViewByRelation(int deviceID, string deviceName, string userName, bool isPrimary) {
            // UserFullName is filled with userName, so the grid view sees the login name in both
            // fields.
            UserDeviceRelation udr = new UserDeviceRelation {
                DeviceID = deviceID,
                DeviceName = deviceName,
                UserName = userName,
                UserFullName = userName,
                IsPrimaryRelation = isPrimary
            };

            return PartialView("PVSoftwareStateGrid", udr);
        }

        /// <summary>
        /// resourceType tells the manager whether resourceID and resourceName refer to a device or
        /// a user.
        /// </summary>
        public ActionResult ListIncompleteSoftwareAssignmentStates([DataSourceRequest] DataSourceRequest request, int resourceID, string resourceName, ResourceType resourceType) {
            ICollection<SoftwareAssignmentStateInfo> states = SoftwareStateManager.GetSoftwareAssignmentStates(resourceID, resourceName, resourceType, ZenveVikServer);

            return Json(states.ToDataSourceResult(request));
        }

        [HttpPost]
        public ActionResult ResetSoftwareAssignmentState(int softwareAssignmentStateID) {
            // The state is identified only by its id; the manager's result object reports the
            // outcome to the client.
            RequestResultViewModel result = SoftwareStateManager.ResetSoftwareAssignmentState(softwareAssignmentStateID, ZenveVikServer);

            return Json(result, JsonRequestBehavior.AllowGet);
        }

        [HttpPost]
        public ActionResult DeleteSoftwareAssignmentState(int softwareAssignmentStateID) {
            // Like Reset, this works by state id and returns the manager's result as JSON.
            RequestResultViewModel result = SoftwareStateManager.DeleteSoftwareAssignmentState(softwareAssignmentStateID, ZenveVikServer);

            return Json(result, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// One action may appear several times with different permissions, as Reset and Delete do
        /// for install and uninstall on both sides; how multiple entries combine is decided by
        /// ZenveVikController.
        /// </summary>
        protected override IEnumerable<KeyValuePair<string, string>> GetControllerPermissions() {
            // The Device_ entries and the User_ entries mirror each other, so each read action is
            // listed for both the device and the user pages.
            return new List<KeyValuePair<string, string>> {
                new KeyValuePair<string, string>(ActionIndexDevice, "Device_Index"),
                new KeyValuePair<string, string>(ActionListSoftwareStatesByRelation, "Device_Index"),
                new KeyValuePair<string, string>(ActionListDeploymentTypeStates, "Device_Index"),
                new KeyValuePair<string, string>(ActionGetSoftwareStatesViewByRelation, "Device_Index"),
                new KeyValuePair<string, string>(ActionListIncompleteSoftwareAssignmentStates, "Device_Index"),
                new KeyValuePair<string, string>(ActionResetSoftwareAssignmentState, "Device_InstallSoftware"),
                new KeyValuePair<string, string>(ActionResetSoftwareAssignmentState, "Device_UninstallSoftware"),
                new KeyValuePair<string, string>(ActionDeleteSoftwareAssignmentState, "Device_InstallSoftware"),
                new KeyValuePair<string, string>(ActionDeleteSoftwareAssignmentState, "Device_UninstallSoftware"),
                new KeyValuePair<string, string>(ActionIndexUser, "User_Index"),
                new KeyValuePair<string, string>(ActionListSoftwareStatesByRelation, "User_Index"),
                new KeyValuePair<string, string>(ActionListDeploymentTypeStates, "User_Index"),
                new KeyValuePair<string, string>(ActionGetSoftwareStatesViewByRelation, "User_Index"),
                new KeyValuePair<string, string>(ActionListIncompleteSoftwareAssignmentStates, "User_Index"),
                new KeyValuePair<string, string>(ActionResetSoftwareAssignmentState, "User_InstallSoftware"),
                new KeyValuePair<string, string>(ActionResetSoftwareAssignmentState, "User_UninstallSoftware"),
                new KeyValuePair<string, string>(ActionDeleteSoftwareAssignmentState, "User_InstallSoftware"),
                new KeyValuePair<string, string>(ActionDeleteSoftwareAssignmentState, "User_UninstallSoftware")
            };
        }
    }
}
