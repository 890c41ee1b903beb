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
      /// An action is open when the principal holds any of the permissions its controller maps
      /// it to; an action without a mapping, or a controller that keeps no mapping, is refused.
      /// </summary>
      public static bool CheckControllerAccess(ClaimsPrincipal principal,
                                               string controllerName,
                                               Type controllerType,
                                               string actionName)
      {
         var controller = typeof(ZenveVikController).IsAssignableFrom(controllerType) && !controllerType.IsAbstract
            ? (ZenveVikController)Activator.CreateInstance(controllerType)
            : null;

         if (controller != null && controller.ListPermissionNames(actionName).Any(permission => CheckResourceAccess(principal, permission)))
         {
            return true;
         }

         Log.WarnFormat("Access to {0}/{1} refused for '{2}'", controllerName, actionName,
                        principal == null ? null : principal.Identity.Name);
         return false;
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
