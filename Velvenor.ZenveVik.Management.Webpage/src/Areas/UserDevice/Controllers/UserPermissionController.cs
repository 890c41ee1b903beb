/*
 * Shows the profile collection that UserPermissionManager reports as authorized, read from
 * ZenveVikServer, on a single Index page guarded by the UserPermission_Index key. Output caching
 * is disabled so the collection is read again on each request.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Web;
using System.Web.Mvc;
using log4net;
using Velvenor.ZenveVik.Management.Webpage.Helpers;
using Velvenor.ZenveVik.Management.Webpage.Models;
using Velvenor.ZenveVik.Management.Webpage.Models.Managers;
using Velvenor.ZenveVik.Management.Webpage.Models.ViewModels;

namespace Velvenor.ZenveVik.Management.Webpage.Areas.UserDevice.Controllers
{
    [OutputCache(NoStore = true, Duration = 0, VaryByParam = "*")]
    public class UserPermissionController : ZenveVikController
    {
        // -- constants

        private const string ActionIndex = "Index";

        // -- static fields

        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        // -- actions

        public ActionResult Index()
        {
            // The whole collection is loaded in one call and handed to the view unchanged as its
            // model.
            var model = UserPermissionManager.GetAuthorizedProfileCollection(ZenveVikServer);

            return View(model);
        }

        // -- overridden methods

        protected override IEnumerable<KeyValuePair<string, string>> GetControllerPermissions()
        {
            return new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>(ActionIndex, "UserPermission_Index")
            };
        }
    }
}
