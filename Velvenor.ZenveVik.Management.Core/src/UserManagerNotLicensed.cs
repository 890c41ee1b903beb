/*
 * Implements IUserManager with members that never return data. Each call throws EcmServerException
 * with "LICENSE_EXPIRED", whatever the arguments.
 */
using Velvenor.ZenveVik.Management.Common;
using Velvenor.ZenveVik.Management.Common.Users;
using System.Security.Principal;
using System.ServiceModel;

namespace Velvenor.ZenveVik.Management.Core
{
    public class UserManagerNotLicensed : IUserManager
    {
        public UserManagerNotLicensed()
        { }

        public ListResult<User> ListUsers(DataRequest dataRequest = null)
        {
            throw new EcmServerException("LICENSE_EXPIRED");
        }

        public ListResult<UserInfo> ListUserInfos(DataRequest dataRequest = null)
        {
            throw new EcmServerException("LICENSE_EXPIRED");
        }

        public User GetUser(int resourceID)
        {
            throw new EcmServerException("LICENSE_EXPIRED");
        }


        public void UpdateUser(User user)
        {
            throw new EcmServerException("LICENSE_EXPIRED");
        }
    }
}
