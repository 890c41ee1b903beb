/*
 * Renders the settings page and declares no action permissions.
 */
using Velvenor.ZenveVik.Management.Webpage.Helpers;
using System;
using System.Collections.Generic;
using System.Web.Mvc;

namespace Velvenor.ZenveVik.Management.Webpage.Areas.UserDevice.Controllers
{
    public class SettingsController : ZenveVikController
    {
        public ActionResult Index()
        {
            return View();
        }

        /// <summary>
        /// An empty list, so no action here is tied to a permission key.
        /// </summary>
        protected override IEnumerable<KeyValuePair<String, String>> GetControllerPermissions()
        {
            return new List<KeyValuePair<String, String>>();
        }
    }
}
