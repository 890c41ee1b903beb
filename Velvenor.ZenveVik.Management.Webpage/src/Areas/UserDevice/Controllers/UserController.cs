/*
 * Serves the user pages: a searchable user list, details, editing of primary devices, and per-user
 * software state. Index seeds the view with an optional filter and with the software install and
 * uninstall actions the current principal may see. ListUsers and ListDeviceNames answer Kendo grid
 * and lookup requests as JSON. Data comes from the manager classes, each called with
 * ZenveVikServer, and GetControllerPermissions maps every action to a permission key.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Security.Claims;
using System.Web;
using System.Web.Mvc;
using log4net;
using Velvenor.ZenveVik.Management.Common;
using Velvenor.ZenveVik.Management.Webpage.Helpers;
using Velvenor.ZenveVik.Management.Webpage.Models;
using Velvenor.ZenveVik.Management.Webpage.Models.Managers;
using Velvenor.ZenveVik.Management.Webpage.Models.ViewModels;
using Kendo.Mvc.UI;
using Kendo.Mvc.Extensions;
using Velvenor.ZenveVik.Management.Common.Users;

namespace Velvenor.ZenveVik.Management.Webpage.Areas.UserDevice.Controllers
{
    /// <summary>
    /// Output caching is disabled so user data is fetched again on each request.
    /// </summary>
    [OutputCache(NoStore = true, Duration = 0, VaryByParam = "*")]
    public class UserController : ZenveVikController
    {
        // -- constants

        private const string ActionIndex = "Index";
        private const string ActionDetails = "Details";
        private const string ActionListUsers = "ListUsers";
        private const string ActionEdit = "Edit";
        private const string ActionListDeviceNames = "ListDeviceNames";
        private const string ActionSoftwareState = "SoftwareState";
        private const string ActionSearchHelp = "SearchHelp";

        // -- fields

        private static readonly log4net.ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        // -- actions

        public ActionResult Index(string filterString = null, bool useOrSearch = false)
        {
            // This runs before the view renders so the filter text and OR mode reach it through
            // ViewBag.
            HandleFilterParameters(filterString, useOrSearch);

            // Each button state is Enabled when ClaimsPrincipal.Current has the named resource
            // access and Hidden otherwise, never Disabled. The mass and single actions check the
            // same key, so they always show or hide together.
            ViewBag.InstallSoftwareMassActionState = PermissionManager.CheckResourceAccess(ClaimsPrincipal.Current, "User_InstallSoftware") ?
                PageActionState.Enabled :
                PageActionState.Hidden;

            ViewBag.UninstallSoftwareMassActionState = PermissionManager.CheckResourceAccess(ClaimsPrincipal.Current, "User_UninstallSoftware") ?
                PageActionState.Enabled :
                PageActionState.Hidden;

            ViewBag.InstallSoftwareActionState = PermissionManager.CheckResourceAccess(ClaimsPrincipal.Current, "User_InstallSoftware") ?
                PageActionState.Enabled :
                PageActionState.Hidden;

            ViewBag.UninstallSoftwareActionState = PermissionManager.CheckResourceAccess(ClaimsPrincipal.Current, "User_UninstallSoftware") ?
                PageActionState.Enabled :
                PageActionState.Hidden;

            return View();
        }

        /// <summary>
        /// The parameter is named resourceID, unlike Edit's id, so requests must supply it under
        /// that name to bind.
        /// </summary>
        public ActionResult Details(int resourceID)
        {
            var model = UserManager.GetUser(resourceID, ZenveVikServer);

            return View(model);
        }

        public ActionResult Edit(int id)
        {
            var model = UserManager.GetUser(id, ZenveVikServer);

            return View(model);
        }

        [HttpPost]
        public ActionResult Edit(Webpage.Models.User user)
        {
            // The posted user is passed whole to EditPrimaryDevices, and the result goes back to
            // the caller as JSON.
            var result = UserManager.EditPrimaryDevices(user, ZenveVikServer);

            return Json(result, JsonRequestBehavior.AllowGet);
        }

        public ActionResult ListUsers([DataSourceRequest] DataSourceRequest request, string searchString, bool useOrToCombineSearchCriterias)
        {
            // The whole grid request goes to the manager along with the search text and the AND/OR
            // switch, and the returned items are then wrapped for the grid.
            var users = UserManager.ListUsers(ZenveVikServer, searchString, useOrToCombineSearchCriterias, request);
            // Resetting to page 1 keeps ToDataSourceResult from skipping (Page - 1) × PageSize of
            // the returned items. For example, for page 3 with a page size of 20 it would
            // otherwise skip the first 40.
            request.Page = 1;

            var dataSourceResult = users.Items.ToDataSourceResult(request);
            // Total is replaced by the manager's filtered count so the pager reflects all matching
            // users, not just the items in this response.
            dataSourceResult.Total = users.NumItemsFiltered;

            return Json(dataSourceResult);
        }

        public ActionResult ListDeviceNames([DataSourceRequest] DataSourceRequest request, string searchString)
        {
            var deviceNames = DeviceManager.ListDeviceNames(ZenveVikServer, searchString);

            // Kendo applies the request's paging, sorting and filtering to the returned name list
            // in memory.
            return Json(deviceNames.ToDataSourceResult(request));
        }

        public ActionResult SoftwareState(int id, string userName)
        {
            // The user's id and name are wrapped as a User-type ResourceInfo for the software
            // state lookup.
            var model = SoftwareStateManager.GetSoftwareStateInfo(new Webpage.Models.ResourceInfo(Webpage.Models.ResourceType.User, id, userName), ZenveVikServer);
            return PartialView(model);
        }

        public ActionResult SearchHelp()
        {
            // The property names known to the search condition parser are handed to the help
            // partial as its model.
            var properties = UserSearchConditionArgumentParser.Instance.PropertyNames;

            return PartialView(properties);
        }

        // -- overridden methods

        protected override IEnumerable<KeyValuePair<string, string>> GetControllerPermissions()
        {
            return new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>(ActionIndex, "User_Index"),
                new KeyValuePair<string, string>(ActionDetails, "User_Index"),
                new KeyValuePair<string, string>(ActionListUsers, "User_Index"),
                new KeyValuePair<string, string>(ActionSoftwareState, "User_Index"),
                new KeyValuePair<string, string>(ActionSearchHelp, "User_Index"),

                new KeyValuePair<string, string>(ActionEdit, "User_Edit"),
                new KeyValuePair<string, string>(ActionListDeviceNames, "User_Edit")
            };
        }

        // -- private methods

        private void HandleFilterParameters(string filterString, bool useOrSearch)
        {
            // Entries are set only for a non-empty filter or an OR search, so otherwise the view
            // finds them unset.
            if (!string.IsNullOrEmpty(filterString))
            {
                ViewBag.FilterSearchString = filterString;
            }

            if (useOrSearch)
            {
                ViewBag.UseOrSearch = true;
            }
        }
    }
}
