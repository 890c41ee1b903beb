/*
 * Lists users or user infos, with DataRequest defaulting to null, and gets or updates one user by
 * resource ID.
 */
namespace Velvenor.ZenveVik.Management.Common.Users
{
    public interface IUserManager
    {
        ListResult<User> ListUsers(DataRequest dataRequest = null);

        ListResult<UserInfo> ListUserInfos(DataRequest dataRequest = null);

        User GetUser(int resourceID);

        void UpdateUser(User user);
    }
}
