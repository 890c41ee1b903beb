/*
 * Manages access control: user groups through the base interface, plus software collection groups,
 * roles and profiles, each with list, get, add, update and delete, and permissions, which are only
 * listed.
 */
using System.Collections.Generic;

namespace Velvenor.ZenveVik.Management.Common.Permissions
{
    public interface IPermissionManager : IUserGroupManager
    {
        /// <summary>
        /// Returns the caller's permission-profile assignments and limits for the given permission
        /// type.
        /// </summary>
        AccessControlData GetAccessControlData(PermissionType permissionType);

        /// <summary>
        /// Returns the caller's profiles and the limits they give together.
        /// </summary>
        AuthorizedProfileCollection GetAuthorizedProfileCollection();

        ICollection<SoftwareCollectionGroupInfo> ListSoftwareCollectionGroupInfos();

        SoftwareCollectionGroup GetSoftwareCollectionGroup(int softwareCollectionGroupID);

        int AddSoftwareCollectionGroup(SoftwareCollectionGroup softwareCollectionGroup);

        bool UpdateSoftwareCollectionGroup(SoftwareCollectionGroup softwareCollectionGroup);

        bool DeleteSoftwareCollectionGroup(int softwareCollectionGroupID);

        ICollection<Permission> ListPermissions();

        ICollection<RoleInfo> ListRoleInfos();

        Role GetRole(int roleID);

        int AddRole(Role role);

        bool UpdateRole(Role role);

        bool DeleteRole(int roleID);

        ICollection<Profile> ListProfiles();

        Profile GetProfile(int profileID);

        int AddProfile(Profile profile);

        bool UpdateProfile(Profile profile);

        bool DeleteProfile(int profileID);
    }
}
