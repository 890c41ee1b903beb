/*
 * Declares user group management. It offers lists of all groups as UserGroupInfo or UserGroup and
 * a UserGroupInfo list that takes profile IDs, plus get, add, update and delete by int ID.
 */
using System.Collections.Generic;

using Velvenor.ZenveVik.Management.Common.Permissions;

namespace Velvenor.ZenveVik.Management.Core
{
  public interface IUserGroupManagerInternal
  {
    ICollection<UserGroupInfo> ListUserGroupInfos();

    ICollection<UserGroupInfo> ListUserGroupInfos(IEnumerable<int> profileIDs);

    ICollection<UserGroup> ListUserGroups();

    UserGroup GetUserGroup(int userGroupID);

    int AddUserGroup(UserGroup userGroup);

    bool UpdateUserGroup(UserGroup userGroup);

    bool DeleteUserGroup(int userGroupID);
  }
}
