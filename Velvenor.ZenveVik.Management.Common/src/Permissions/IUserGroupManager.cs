/*
 * Lists, reads, adds, updates and deletes user groups by int ID; IPermissionManager inherits all
 * five members.
 */
using System.Collections.Generic;

namespace Velvenor.ZenveVik.Management.Common.Permissions
{
    public interface IUserGroupManager
    {
        ICollection<UserGroupInfo> ListUserGroupInfos();

        UserGroup GetUserGroup(int userGroupID);

        int AddUserGroup(UserGroup userGroup);

        bool UpdateUserGroup(UserGroup userGroup);

        bool DeleteUserGroup(int userGroupID);
    }
}
