using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;

using Velvenor.ZenveVik.Library.Caching;
using Velvenor.ZenveVik.Management.Common;
using Velvenor.ZenveVik.Management.Common.Permissions;
using Velvenor.ZenveVik.Management.Webpage.Models;
using Newtonsoft.Json;
using log4net;

namespace Velvenor.ZenveVik.Management.Webpage.Helpers
{
   /// <summary>
   /// Builds the claims every page reads (PermissionManager, LicenseInfoManager,
   /// ProfileSettingsManager) from the server's answers for the signed-in user, and caches the
   /// enriched principal by name as the server's AuthenticationManager does.
   /// </summary>
   public static class WebClientClaims
   {
      #region Private Static Member Fields.

      private static readonly ILog Log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

      #endregion

      #region Static Methods

      /// <summary>
      /// Anonymous or null principals are returned unchanged. A cached principal is reused while
      /// every cached group SID is still present; otherwise the server is asked through the
      /// proxy that connect creates.
      /// </summary>
      public static ClaimsPrincipal Authenticate(ClaimsPrincipal incomingPrincipal, Func<IZenveVikServer> connect)
      {
         if (incomingPrincipal == null || !incomingPrincipal.Identity.IsAuthenticated)
         {
            return incomingPrincipal;
         }

         var principalName = incomingPrincipal.Identity.Name;
         var currentGroupSids = ListGroupSids(incomingPrincipal);
         var cachedPrincipal = Cache.Instance[principalName] as ClaimsPrincipal;
         if (cachedPrincipal != null)
         {
            if (!ListGroupSids(cachedPrincipal).Except(currentGroupSids).Any())
            {
               return cachedPrincipal;
            }
            //User role has changed
            Cache.Instance.Remove(principalName);
         }

         AccessControlData accessControlData;
         Common.Licensing.LicenseInfo licenseInfo;
         using (var server = connect())
         {
            accessControlData = server.PermissionManager.GetAccessControlData(PermissionType.WebClient);
            licenseInfo = server.LicenseManager.GetLicenseInfo();
         }

         ((ClaimsIdentity)incomingPrincipal.Identity).AddClaims(CreateClaims(accessControlData, licenseInfo));
         // With no assignments nothing is cached, so the server is asked again on the next request.
         if (accessControlData.PermissionProfileAssignments.Any())
         {
            Cache.Instance.Insert(principalName, incomingPrincipal, DateTime.UtcNow.AddMinutes(15), new TimeSpan(0, 1, 0));
         }
         Log.DebugFormat("{0} web permission claims for '{1}'", accessControlData.PermissionProfileAssignments.Count, principalName);
         return incomingPrincipal;
      }

      /// <summary>
      /// One ZenveVikWebClientPermission claim per assignment (its profile IDs as a JSON array in
      /// ProfileIDs), the profile settings claim and the licence claim, each carrying its JSON in
      /// the property named as the claim value.
      /// </summary>
      public static IList<Claim> CreateClaims(AccessControlData accessControlData, Common.Licensing.LicenseInfo licenseInfo)
      {
         var claims = new List<Claim>();
         foreach (var assignment in accessControlData.PermissionProfileAssignments)
         {
            var permission = new Claim(PermissionManager.PermissionClaimType, assignment.PermissionName);
            permission.Properties.Add(PermissionManager.ProfileIDsProperty, JsonConvert.SerializeObject(assignment.ProfileIDs));
            claims.Add(permission);
         }

         var profileSettings = new Claim(ProfileSettingsExpression.ProfileSettingsCategoryWebClient, ProfileSettingsExpression.ProfileSettings);
         profileSettings.Properties.Add(ProfileSettingsExpression.ProfileSettings, JsonConvert.SerializeObject(accessControlData.ProfileSettings));
         claims.Add(profileSettings);

         var license = new Claim(LicenseInfoExpression.LicenseInfoCategoryWebClient, LicenseInfoExpression.LicenseInfo);
         license.Properties.Add(LicenseInfoExpression.LicenseInfo, JsonConvert.SerializeObject(LicenseInfo.ConvertFromServiceObject(licenseInfo)));
         claims.Add(license);
         return claims;
      }

      #endregion

      #region Private Static Methods

      private static IList<string> ListGroupSids(ClaimsPrincipal principal)
      {
         return principal.Claims.Where(x => x.Type == ClaimTypes.GroupSid || x.Type == ClaimTypes.DenyOnlySid).Select(x => x.Value).ToList();
      }

      #endregion
   }
}
