using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;

using Newtonsoft.Json;
using log4net;

namespace Velvenor.ZenveVik.Management.Webpage.Helpers
{
   /// <summary>
   /// Answers the web console's permission questions from the current principal's claims. Each
   /// web permission the user holds is one claim of type ZenveVikWebClientPermission whose value is
   /// the permission name ("Device_Add") and whose ProfileIDs property lists, as a JSON array, the
   /// profiles granting it.
   /// </summary>
   public static class PermissionManager
   {
      #region Private Static Member Fields.

      private static readonly ILog Log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

      #endregion

      #region Public Static Constants

      public const string PermissionClaimType = "ZenveVikWebClientPermission";
      public const string ProfileIDsProperty = "ProfileIDs";

      #endregion

      #region Static Methods

      /// <summary>
      /// As CheckActionAccess, logging a refusal.
      /// </summary>
      public static bool CheckControllerAccess(ClaimsPrincipal principal,
                                               string controllerName,
                                               Type controllerType,
                                               string actionName)
      {
         if (CheckActionAccess(principal, controllerType, actionName))
         {
            return true;
         }

         Log.WarnFormat("Access to {0}/{1} refused for '{2}'", controllerName, actionName,
                        principal == null ? null : principal.Identity.Name);
         return false;
      }

      /// <summary>
      /// An action is open when the principal holds any of the permissions its controller maps
      /// it to; an action left out of the mapping is refused. A controller that maps no
      /// permission at all (a landing page such as Settings) is open to every signed-in user.
      /// </summary>
      public static bool CheckActionAccess(ClaimsPrincipal principal, Type controllerType, string actionName)
      {
         var controller = typeof(ZenveVikController).IsAssignableFrom(controllerType) && !controllerType.IsAbstract
            ? (ZenveVikController)Activator.CreateInstance(controllerType)
            : null;

         if (controller == null)
         {
            return false;
         }

         return controller.ListPermissionNames(actionName).Any(permission => CheckResourceAccess(principal, permission))
            || (!controller.MapsAnyPermission() && principal != null && principal.Identity.IsAuthenticated);
      }

      public static bool CheckResourceAccess(ClaimsPrincipal principal, string permission)
      {
         return principal != null && principal.HasClaim(PermissionClaimType, permission);
      }

      /// <summary>
      /// Granted only when one of the profiles that give the permission is among the object's
      /// profiles; an object without profiles is open to no one.
      /// </summary>
      public static bool CheckResourceAccess(ClaimsPrincipal principal, string permission, IEnumerable<int> profileIDs)
      {
         if (principal == null || profileIDs == null)
         {
            return false;
         }

         return principal.FindAll(c => c.Type == PermissionClaimType && c.Value == permission)
                         .Any(c => GetProfileIDs(c).Intersect(profileIDs).Any());
      }

      #endregion

      #region Private Static Methods

      private static IEnumerable<int> GetProfileIDs(Claim claim)
      {
         string value;
         if (!claim.Properties.TryGetValue(ProfileIDsProperty, out value) || string.IsNullOrEmpty(value))
         {
            return Enumerable.Empty<int>();
         }

         return JsonConvert.DeserializeObject<List<int>>(value);
      }

      #endregion
   }
}
