/*
 * Serves the home dashboard and its helper endpoints. Index loads the server state from
 * ServiceStateManager and adds four links to the Device list in the UserDevice area, each with a
 * JSON-encoded filter in its query string. The two data actions return manager results as JSON,
 * ChangeCulture switches the language and redirects, and FreeVersionInfo renders a partial view.
 * GetControllerPermissions pairs every action-name constant with a permission key.
 */
using Velvenor.ZenveVik.Management.Webpage.Helpers;
using Velvenor.ZenveVik.Management.Webpage.Models.Managers;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IdentityModel.Services;
using System.Web;
using System.Web.Mvc;

namespace Velvenor.ZenveVik.Management.Webpage.Controllers
{
    public class HomeController : ZenveVikController
    {
        /// <summary>
        /// These action names are shared by the permission list, RedirectToAction and PartialView,
        /// so renaming an action means changing its constant too.
        /// </summary>
        private const string ActionIndex = "Index";
        private const string ActionChangeCulture = "ChangeCulture";
        private const string ActionGetWindowsUpdateComplianceData = "GetWindowsUpdateComplianceData";
        private const string ActionGetDeviceTypeData = "GetDeviceTypeData";
        private const string ActionFreeVersionInfo = "FreeVersionInfo";

        //
        // GET: /Home/

        public ActionResult Index()
        {
            var serverState = ServiceStateManager.GetServerState(ZenveVikServer);

            // Each filter array is serialized to JSON text, so new[] { 4 } becomes "[4]", and
            // Url.Action places it URL-encoded in the query string next to the area.
            var InProgressQuery = new { area = "UserDevice", filterStagingState = JsonConvert.SerializeObject(new[] { 4 }) };
            var FailedQuery = new { area = "UserDevice", filterStagingState = JsonConvert.SerializeObject(new[] { 8, 9, 6, 7 }) };
            var NotSyncQuery = new { area = "UserDevice", filterDeviceState = JsonConvert.SerializeObject(new[] { 4 }) };
            var ApplicationErrorQuery = new { area = "UserDevice", filterSoftwareState = JsonConvert.SerializeObject(new[] { 2 }) };

            serverState.LinkDevicesWithStagingInProgress = Url.Action(ActionIndex, "Device", InProgressQuery);
            serverState.LinkDevicesWithStagingErrors = Url.Action(ActionIndex, "Device", FailedQuery);
            serverState.LinkDevicesNotSync = Url.Action(ActionIndex, "Device", NotSyncQuery);
            serverState.LinkDevicesWithApplicationErrors = Url.Action(ActionIndex, "Device", ApplicationErrorQuery);

            return View(serverState);
        }

        public ActionResult ChangeCulture(string lang, string returnUrl)
        {
            LanguageManager.SetLanguage(this.HttpContext.ApplicationInstance.Context, lang, true);
            // Url.IsLocalUrl is false for null, empty or absolute external URLs, so each of those
            // cases redirects to Index instead of returnUrl.
            if (!Url.IsLocalUrl(returnUrl))
            {
                return RedirectToAction(ActionIndex);
            }
            return Redirect(returnUrl);
        }

        public ActionResult GetWindowsUpdateComplianceData()
        {
            var items = ServiceStateManager.GetWindowsUpdateComplianceData(ZenveVikServer);
            // Json without JsonRequestBehavior.AllowGet rejects GET requests, so this action and
            // GetDeviceTypeData answer only non-GET requests such as POST.
            return Json(items);
        }

        public ActionResult GetDeviceTypeData()
        {
            var items = ServiceStateManager.GetDeviceTypeData(ZenveVikServer);
            return Json(items);
        }

        public ActionResult FreeVersionInfo(string message)
        {
            return PartialView(ActionFreeVersionInfo, message);
        }

        /// <summary>
        /// All five actions map to the same Home_Index key.
        /// </summary>
        protected override IEnumerable<KeyValuePair<string, string>> GetControllerPermissions()
        {
            return new List<KeyValuePair<string, string>>()
            {
                {new KeyValuePair<string, string>(ActionIndex, "Home_Index")},
                {new KeyValuePair<string, string>(ActionChangeCulture, "Home_Index")},
                {new KeyValuePair<string, string>(ActionGetWindowsUpdateComplianceData, "Home_Index")},
                {new KeyValuePair<string, string>(ActionGetDeviceTypeData, "Home_Index")},
                {new KeyValuePair<string, string>(ActionFreeVersionInfo, "Home_Index")}
            };
        }
    }
}
