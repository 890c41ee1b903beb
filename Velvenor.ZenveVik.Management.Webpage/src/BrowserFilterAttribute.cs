/*
 * Blocks every full page request unless the browser's user agent shows a Trident engine newer than
 * major version 4, and renders the "BrowserIncompatible" view in place of the action. AJAX
 * requests pass through unchecked. A user agent with no Trident token leaves the flag false, so it
 * is refused as well. Each refusal is logged with the browser name, its major version and the
 * parsed Trident version.
 */
using System.Web;
using System.Web.Mvc;
using System.Reflection;
using System.Text.RegularExpressions;

using log4net;

namespace Velvenor.ZenveVik.Management.Webpage
{
   public class BrowserFilterAttribute : ActionFilterAttribute
   {
      private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

      public override void OnActionExecuting(ActionExecutingContext filterContext)
      {
         HttpRequestBase request = filterContext.HttpContext.Request;

         // AJAX calls are let through, so partial updates from a page that was already accepted
         // are never replaced by the incompatible-browser page.
         bool isAjaxRequest = request.Headers["X-Requested-With"] == "XMLHttpRequest";
         if (!isAjaxRequest)
         {
            bool browserSupportsNavigationAccess = false;

            string browserName = request.Browser.Browser;

            string majorVersionDescription = request.Browser.MajorVersion.ToString();
            // Example: "Trident/7.0" gives Groups[1] = "7". Named groups are numbered after the
            // whole match, so Groups[1] is TridentMajorVersion. Only one digit is captured for
            // each part.
            Match tridentMatch = Regex.Match(request.UserAgent ?? string.Empty, @"Trident/(?<TridentMajorVersion>[0-9]).(?<TridentMinorVersion>[0-9])");

            int tridentMajorVersion = 0;
            if (tridentMatch.Success && tridentMatch.Groups.Count > 1)
            {
               int.TryParse(tridentMatch.Groups[1].Value, out tridentMajorVersion);
               // A major version of 4 or lower, or a digit that fails to parse (leaving 0), keeps
               // the flag false. For example, "Trident/4.0" is refused and "Trident/5.0" is
               // accepted.
               browserSupportsNavigationAccess = tridentMajorVersion > 4;
            }

            if (!browserSupportsNavigationAccess)
            {
               Log.ErrorFormat("Incompatible Browser '{0}' MajorVersion '{1}' TridentMajorVersion '{2}'",
                               browserName,
                               majorVersionDescription,
                               tridentMajorVersion);

               // Assigning a Result in OnActionExecuting stops the action from running, and MVC
               // renders this view in its place.
               var result = new ViewResult { ViewName = "BrowserIncompatible", MasterName = null, ViewData = null, TempData = filterContext.Controller.TempData };
               // Copies the controller's NavigationAccess value so the substitute view receives
               // the same value the action's own view would have.
               result.ViewBag.NavigationAccess = filterContext.Controller.ViewBag.NavigationAccess;
               filterContext.Result = result;
            }
         }
      }
   }
}
