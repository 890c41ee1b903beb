using Velvenor.ZenveVik.Management.Common;
using Velvenor.ZenveVik.Management.Common.Permissions;

namespace Velvenor.ZenveVik.Management.Webpage.Models.Managers
{
    /// <summary>
    /// The profiles through which the signed-in user holds rights, for the user permission page.
    /// </summary>
    internal class UserPermissionManager
    {
        public static AuthorizedProfileCollection GetAuthorizedProfileCollection(IZenveVikServer zenveVikServer)
        {
            return zenveVikServer.PermissionManager.GetAuthorizedProfileCollection();
        }
    }
}
