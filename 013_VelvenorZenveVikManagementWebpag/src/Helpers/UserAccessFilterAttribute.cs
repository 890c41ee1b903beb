using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;
using System.Web.Mvc;

namespace Velvenor.ZenveVik.Management.Webpage.Helpers
{
   /// <summary>
   /// Tells every page which areas the user may open, so the navigation shows only those:
   /// ViewBag.NavigationAccess maps each console controller name to whether the user holds its
   /// "&lt;Controller&gt;_Index" permission.
   /// </summary>
   public class UserAccessFilterAttribute : ActionFilterAttribute
   {
      #region Private Static Member Fields.

      private static readonly IList<string> ControllerNames = typeof(ZenveVikController).Assembly.GetTypes()
         .Where(t => typeof(ZenveVikController).IsAssignableFrom(t) && !t.IsAbstract)
         .Select(t => t.Name.Substring(0, t.Name.Length - "Controller".Length))
         .ToList();

      #endregion

      public override void OnActionExecuting(ActionExecutingContext filterContext)
      {
         base.OnActionExecuting(filterContext);

         var principal = ClaimsPrincipal.Current;
         filterContext.Controller.ViewBag.NavigationAccess = ControllerNames.ToDictionary(
            name => name,
            name => PermissionManager.CheckResourceAccess(principal, name + "_Index"));
      }
   }
}
