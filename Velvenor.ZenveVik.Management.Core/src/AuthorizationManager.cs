using System.Linq;
using System.Security.Claims;

namespace Velvenor.ZenveVik.Management.Core
{
    public class AuthorizationManager : ClaimsAuthorizationManager
    {
        public AuthorizationManager()
        {
        }

        /// <summary>
        /// Grants access only when the principal holds a ZenveVikServicePermission claim equal to the
        /// first action. Other actions are ignored, and no action means deny.
        /// </summary>
        public override bool CheckAccess(AuthorizationContext context)
        {
            var action = context.Action.FirstOrDefault();
            if (action == null)
                return false;
            return context.Principal.HasClaim("ZenveVikServicePermission", action.Value);
        }
    }
}
