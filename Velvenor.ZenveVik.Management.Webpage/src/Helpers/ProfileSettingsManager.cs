/*
 * Reads profile settings from a JSON property on the current principal's profile settings claim,
 * and falls back to a default ProfileSettings instance.
 */
using System;
using System.Linq;
using System.Security.Claims;
using System.Web;

using Velvenor.ZenveVik.Management.Webpage.Models;
using Newtonsoft.Json;
using log4net;

namespace Velvenor.ZenveVik.Management.Webpage.Helpers
{
   public class ProfileSettingsManager
   {
      private static readonly ILog Log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

      public static ProfileSettings GetProfileSettings()
      {
         var profileSettings = new ProfileSettings();
         // More than one matching claim makes SingleOrDefault throw outside the try.
         var levelClaim = System.Security.Claims.ClaimsPrincipal.Current.Claims.SingleOrDefault(c => c.Type == ProfileSettingsExpression.ProfileSettingsCategoryWebClient && c.Value == ProfileSettingsExpression.ProfileSettings);
         if (levelClaim != null)
         {
            try
            {
               // A missing property key or failed deserialization is caught and logged, and the
               // default instance is returned.
               profileSettings = JsonConvert.DeserializeObject<ProfileSettings>(levelClaim.Properties[ProfileSettingsExpression.ProfileSettings]);
            }
            catch (Exception ex)
            {
               Log.Warn("Unexpected Exception while deserializing Claim Properties.", ex);
            }
         }
         return profileSettings;      
      }
   }
}
