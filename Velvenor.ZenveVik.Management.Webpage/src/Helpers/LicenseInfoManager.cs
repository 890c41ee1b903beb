/*
 * Reads license data from a JSON property on the current principal's license claim, and returns a
 * default LicenseInfo when the claim is absent or cannot be read.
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
   public class LicenseInfoManager
   {
      #region Private Static Member Fields.

      private static readonly ILog Log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

      #endregion

      #region Static Methods

      public static LicenseInfo GetLicenseInfo()
      {
         var licenseInfo = new LicenseInfo();
         // SingleOrDefault throws if more than one claim matches, and this call is outside the
         // try.
         var licenseInfoClaim = System.Security.Claims.ClaimsPrincipal.Current.Claims.SingleOrDefault(c => c.Type == LicenseInfoExpression.LicenseInfoCategoryWebClient && c.Value == LicenseInfoExpression.LicenseInfo);
         if (licenseInfoClaim != null)
         {
            try
            {
               // A missing property key or invalid JSON throws, is caught and logged as a warning,
               // and leaves the default instance in place.
               licenseInfo = JsonConvert.DeserializeObject<LicenseInfo>(licenseInfoClaim.Properties[LicenseInfoExpression.LicenseInfo]);
            }
            catch (Exception ex)
            {
               Log.Warn("Unexpected Exception while deserializing Claim Properties.", ex);
            }
         }
         return licenseInfo;      
      }

      #endregion
   }
}
