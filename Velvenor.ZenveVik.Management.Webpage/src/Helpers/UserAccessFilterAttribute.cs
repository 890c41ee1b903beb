using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Security.Claims;
using System.Web.Mvc;

namespace Velvenor.ZenveVik.Management.Webpage.Helpers
{
   /// <summary>
   /// Tells every page which areas the user may open, so the navigation shows only those:
   /// ViewBag.NavigationAccess maps each console controller name to whether the user may open its
   /// Index (PermissionManager.CheckActionAccess).
   /// </summary>
   public class UserAccessFilterAttribute : ActionFilterAttribute
   {
      #region Private Static Member Fields.

      private static readonly IList<Type> ControllerTypes = ListLoadableTypes()
         .Where(t => typeof(ZenveVikController).IsAssignableFrom(t) && !t.IsAbstract)
         .ToList();

      #endregion

      public override void OnActionExecuting(ActionExecutingContext filterContext)
      {
         base.OnActionExecuting(filterContext);

         var principal = ClaimsPrincipal.Current;
         filterContext.Controller.ViewBag.NavigationAccess = ControllerTypes.ToDictionary(
            type => type.Name.Substring(0, type.Name.Length - "Controller".Length),
            type => PermissionManager.CheckActionAccess(principal, type, "Index"));
      }

      /// <summary>
      /// Under Mono the WIF AuthenticationManager's type does not load (Mono has no
      /// ClaimsAuthenticationManager); the other types do.
      /// </summary>
      private static IEnumerable<Type> ListLoadableTypes()
      {
         try
         {
            return typeof(ZenveVikController).Assembly.GetTypes();
         }
         catch (ReflectionTypeLoadException ex)
         {
            return ex.Types.Where(t => t != null);
         }
      }
   }
}
