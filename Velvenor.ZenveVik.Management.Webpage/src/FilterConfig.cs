/*
 * Registers the site's global MVC filters. A user access filter and a custom error handler are
 * always added, and a browser filter is added only when the enableBrowserFilter app setting parses
 * as true.
 */
using System.Web.Mvc;
using System.Configuration;
using log4net;
using System;
using Velvenor.ZenveVik.Management.Webpage.Helpers;

namespace Velvenor.ZenveVik.Management.Webpage
{
    public class FilterConfig
    {
        private static readonly ILog Log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        public static void RegisterGlobalFilters(GlobalFilterCollection filters)
        {
            bool enableBrowserFilter = false;

            try
            {
                // bool.Parse accepts "true" or "false" in any letter case, with surrounding
                // whitespace. A missing setting (null) or any other text throws; the exception is
                // logged and the browser filter stays off.
                enableBrowserFilter = bool.Parse(ConfigurationManager.AppSettings["enableBrowserFilter"]);
            }
            catch (Exception ex)
            {
                Log.Error("Failed to read app setting enableBrowserFilter", ex);
            }

            filters.Add(new UserAccessFilterAttribute());

            if (enableBrowserFilter)
            {
                filters.Add(new BrowserFilterAttribute());
            }
            filters.Add(new CustomHandleErrorAttribute());
        }
    }
}
