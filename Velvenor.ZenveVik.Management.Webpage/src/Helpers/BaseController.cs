/*
 * Base for the site's controllers. Before each action it puts license data in the ViewBag and
 * checks the claims principal's access to the controller and action, returning 401 when access is
 * refused. Actions reach the server through ZenveVikServer, which impersonates the request's
 * Windows identity and creates a proxy on first use. Both the proxy and the impersonation are
 * released after the action has executed.
 */
using System.Security.Claims;
using System.Security.Principal;
using System.Web;
using System.Web.Mvc;
using System.Web.SessionState;

using Velvenor.ZenveVik.Management.Client;
using Velvenor.ZenveVik.Management.Common;
using Velvenor.ZenveVik.Management.Webpage.Models;
using log4net;

namespace Velvenor.ZenveVik.Management.Webpage.Helpers
{
   public abstract class BaseController : Controller
   {
      #region Private Static Member Fields.

      private static readonly ILog Log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

      #endregion

      #region Private Member Fields.

      /// <summary>
      /// Set on each read of ZenveVikServer and disposed in DisposeZenveVikServer. It stays null if
      /// the action never uses the server.
      /// </summary>
      private WindowsImpersonationContext impersonationContext;
      private ZenveVikServerProxy zenveVikServerProxy;

      #endregion

      #region Properties.

      public IZenveVikServer ZenveVikServer
      {
         get
         {
            // Invoking the request identity's Impersonate() method reverts the 
            // feature that causes the applications own application pool credentials 
            // to be used. The impersonation is reverted back to the application 
            // pool credentials via Dispose() once the action has executed.
            impersonationContext = HttpContext.Request.LogonUserIdentity.Impersonate();

            // The proxy is created on the first read only, while the impersonation above is
            // already active, and later reads in the same controller instance return that same
            // proxy.
            zenveVikServerProxy = zenveVikServerProxy ?? new ZenveVikServerProxy();

            return zenveVikServerProxy;
         }
      }

      #endregion

      #region Private Controller Overrides

      /// <summary>
      /// The null checks cover actions that never read ZenveVikServer, in which case neither object
      /// exists.
      /// </summary>
      private void DisposeZenveVikServer()
      {
         if (zenveVikServerProxy != null)
         {
            zenveVikServerProxy.Dispose();
         }

         if(impersonationContext != null)
         {
            impersonationContext.Dispose();
         }
      }

      #endregion

      #region Protected Controller Overrides

      protected override void OnActionExecuting(ActionExecutingContext filterContext)
      {
         base.OnActionExecuting(filterContext);

         // This runs before the permission check, so the license info is set for every request,
         // including refused ones.
         filterContext.Controller.ViewBag.LicenseInfo = LicenseInfoManager.GetLicenseInfo();

         var controller = filterContext.ActionDescriptor.ControllerDescriptor.ControllerName;
         var action = filterContext.ActionDescriptor.ActionName;

         // Access is decided from the current claims principal using the controller name, the
         // controller type and the action name.
         if (PermissionManager.CheckControllerAccess(ClaimsPrincipal.Current,
                                                      controller,
                                                      filterContext.ActionDescriptor.ControllerDescriptor.ControllerType,
                                                      action))
         {
            // Operation is allowed with current Principal, continue processing.
            return;
         }

         // Setting Result here stops the action from running and answers with HTTP 401.
         filterContext.Result = new HttpUnauthorizedResult();
      }

      protected override void OnActionExecuted(ActionExecutedContext filterContext)
      {
         // Runs after the action body, so every server call the action made was done under the
         // impersonated identity before it is reverted.
         DisposeZenveVikServer();
         base.OnActionExecuted(filterContext);
      }

      protected override void OnException(ExceptionContext filterContext)
      {
         base.OnException(filterContext);
      }

      #endregion
   }
}
