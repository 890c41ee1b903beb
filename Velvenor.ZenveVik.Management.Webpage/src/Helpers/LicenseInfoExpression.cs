/*
 * Holds the claim type and value that mark the license claim, and the claim-property key under
 * which its JSON is stored.
 */
using System.Security.Claims;
using System.Security.Principal;
using System.Web;

using Velvenor.ZenveVik.Management.Webpage.Models;
using Newtonsoft.Json;
using log4net;

namespace Velvenor.ZenveVik.Management.Webpage.Helpers
{
   public class LicenseInfoExpression
   {
      #region Public Static Constants

      public const string LicenseInfoCategoryWebClient = "ZenveVikWebClientLicenseInfo";
      public const string LicenseInfo = "LicenseInfo";

      #endregion
   }
}
