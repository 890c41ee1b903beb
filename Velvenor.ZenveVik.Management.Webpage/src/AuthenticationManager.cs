using System;
using System.Security.Claims;
using System.Security.Principal;

using Velvenor.ZenveVik.Management.Client;
using Velvenor.ZenveVik.Management.Webpage.Helpers;
using log4net;

namespace Velvenor.ZenveVik.Management.Webpage
{
    /// <summary>
    /// The console's WIF claims authentication manager (system.identityModel in Web.config): adds
    /// the web client claims of the signed-in Windows user, asking the server as that user.
    /// </summary>
    public class AuthenticationManager : ClaimsAuthenticationManager
    {
        private static readonly ILog Log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        public override ClaimsPrincipal Authenticate(string resourceName, ClaimsPrincipal incomingPrincipal)
        {
            var windowsIdentity = incomingPrincipal == null ? null : incomingPrincipal.Identity as WindowsIdentity;
            try
            {
                using (windowsIdentity == null ? null : windowsIdentity.Impersonate())
                {
                    return WebClientClaims.Authenticate(incomingPrincipal, () => new ZenveVikServerProxy());
                }
            }
            catch (Exception ex)
            {
                // Without claims every page but JsTest answers 401.
                Log.Error("Reading the web client claims failed", ex);
                return incomingPrincipal;
            }
        }
    }
}
