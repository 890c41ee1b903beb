/*
 * Holds the claim type and value that mark the profile settings claim, and the property key of its
 * JSON.
 */
using System.Security.Claims;
using System.Security.Principal;
using System.Web;

namespace Velvenor.ZenveVik.Management.Webpage.Helpers
{
    public class ProfileSettingsExpression
    {
        #region Public Static Constants

        public const string ProfileSettingsCategoryWebClient = "ZenveVikWebClientProfileSetting";
        public const string ProfileSettings = "ProfileSettings";

        #endregion
    }
}
