using System;
using System.IdentityModel.Services;
using System.Security.Claims;
using System.Threading;
using System.Web;

namespace Velvenor.ZenveVik.Management.Webpage
{
    /// <summary>
    /// Runs the claims authentication manager of system.identityModel for every authenticated
    /// request and makes its principal the request's user. Registered in system.webServer/modules,
    /// which IIS reads and Mono's pipeline does not (Mono has no WIF).
    /// </summary>
    public class ClaimsAuthenticationModule : IHttpModule
    {
        public void Init(HttpApplication context)
        {
            context.PostAuthenticateRequest += OnPostAuthenticateRequest;
        }

        public void Dispose()
        {
        }

        private static void OnPostAuthenticateRequest(object sender, EventArgs e)
        {
            var context = ((HttpApplication)sender).Context;
            var principal = context.User as ClaimsPrincipal;
            if (principal == null || !principal.Identity.IsAuthenticated)
            {
                return;
            }

            var manager = FederatedAuthentication.FederationConfiguration.IdentityConfiguration.ClaimsAuthenticationManager;
            principal = manager.Authenticate(context.Request.Url.AbsoluteUri, principal);
            context.User = principal;
            Thread.CurrentPrincipal = principal;
        }
    }
}
