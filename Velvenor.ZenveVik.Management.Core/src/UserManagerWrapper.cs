/*
 * Adapts IUserManager calls to the internal manager by adding the caller's WindowsIdentity, which
 * it reads from the current WCF operation context.
 */
using Velvenor.ZenveVik.Management.Common;
using Velvenor.ZenveVik.Management.Common.Users;
using System.Security.Claims;
using System.Security.Principal;
using System.ServiceModel;

namespace Velvenor.ZenveVik.Management.Core
{
    public class UserManagerWrapper : IUserManager
    {
        /// <summary>
        /// The list methods also cast this object to IUserReader or IUserInfoReader, so it must
        /// implement those interfaces too.
        /// </summary>
        private IUserManagerInternal userManager;

        public UserManagerWrapper(IUserManagerInternal userManager)
        {
            this.userManager = userManager;
        }

        public ListResult<User> ListUsers(DataRequest dataRequest = null)
        {
            // OperationContext.Current is null outside a service call. Because of the "as" cast,
            // identity is null when the caller is not a Windows identity.
            WindowsIdentity identity = OperationContext.Current.ClaimsPrincipal.Identity as WindowsIdentity;

            // The cast throws InvalidCastException if the manager does not implement IUserReader.
            return ((IUserReader)userManager).ListUsers(identity, dataRequest);
        }


        public ListResult<UserInfo> ListUserInfos(DataRequest dataRequest = null)
        {
            WindowsIdentity identity = OperationContext.Current.ClaimsPrincipal.Identity as WindowsIdentity;

            return ((IUserInfoReader)userManager).ListUserInfos(identity, dataRequest);
        }

        public User GetUser(int resourceID)
        {
            WindowsIdentity identity = OperationContext.Current.ClaimsPrincipal.Identity as WindowsIdentity;
            return userManager.GetUser(resourceID, identity);
        }


        public void UpdateUser(User user)
        {
            WindowsIdentity identity = OperationContext.Current.ClaimsPrincipal.Identity as WindowsIdentity;
            userManager.UpdateUser(user, identity);
        }
    }
}
