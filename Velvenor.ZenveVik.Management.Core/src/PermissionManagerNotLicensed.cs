/*
 * Implements the permission, user group and device group manager interfaces, with every member
 * throwing EcmServerException with the key LICENSE_EXPIRED. No member reads its argument or
 * returns a value, so every list, get, add, update and delete ends in the same exception for
 * callers to handle. The class keeps no state and has only the implicit constructor.
 */
using System.Collections.Generic;

using Velvenor.ZenveVik.Management.Common;
using Velvenor.ZenveVik.Management.Common.Permissions;

namespace Velvenor.ZenveVik.Management.Core
{
    public class PermissionManagerNotLicensed : IPermissionManager, IUserGroupManager, IDeviceGroupManager
    {
        #region IPermissionManager Members

        /// <summary>
        /// Access-control reads throw before the permission type is examined, so even a valid
        /// PermissionType gets the license error.
        /// </summary>
        public AccessControlData GetAccessControlData(PermissionType permissionType)
        {
            throw new EcmServerException("LICENSE_EXPIRED");
        }

        public AuthorizedProfileCollection GetAuthorizedProfileCollection()
        {
            throw new EcmServerException("LICENSE_EXPIRED");
        }

        /// <summary>
        /// For software collection groups, Add never yields a new ID and Update or Delete never
        /// report true or false; the exception replaces every outcome.
        /// </summary>
        public ICollection<SoftwareCollectionGroupInfo> ListSoftwareCollectionGroupInfos()
        {
            throw new EcmServerException("LICENSE_EXPIRED");
        }

        public SoftwareCollectionGroup GetSoftwareCollectionGroup(int softwareCollectionGroupID)
        {
            throw new EcmServerException("LICENSE_EXPIRED");
        }

        public int AddSoftwareCollectionGroup(SoftwareCollectionGroup softwareCollectionGroup)
        {
            throw new EcmServerException("LICENSE_EXPIRED");
        }

        public bool UpdateSoftwareCollectionGroup(SoftwareCollectionGroup softwareCollectionGroup)
        {
            throw new EcmServerException("LICENSE_EXPIRED");
        }

        public bool DeleteSoftwareCollectionGroup(int softwareCollectionGroupID)
        {
            throw new EcmServerException("LICENSE_EXPIRED");
        }

        /// <summary>
        /// The permission and role members do not check a role ID or Role object, so a null Role
        /// also gets the license error rather than an argument error.
        /// </summary>
        public ICollection<Permission> ListPermissions()
        {
            throw new EcmServerException("LICENSE_EXPIRED");
        }

        public ICollection<RoleInfo> ListRoleInfos()
        {
            throw new EcmServerException("LICENSE_EXPIRED");
        }

        public Role GetRole(int roleID)
        {
            throw new EcmServerException("LICENSE_EXPIRED");
        }

        public int AddRole(Role role)
        {
            throw new EcmServerException("LICENSE_EXPIRED");
        }

        public bool UpdateRole(Role role)
        {
            throw new EcmServerException("LICENSE_EXPIRED");
        }

        public bool DeleteRole(int roleID)
        {
            throw new EcmServerException("LICENSE_EXPIRED");
        }

        /// <summary>
        /// The profile members behave the same way: no profile can be read or changed, and
        /// AddProfile never produces its int.
        /// </summary>
        public ICollection<Profile> ListProfiles()
        {
            throw new EcmServerException("LICENSE_EXPIRED");
        }

        public Profile GetProfile(int profileID)
        {
            throw new EcmServerException("LICENSE_EXPIRED");
        }

        public int AddProfile(Profile profile)
        {
            throw new EcmServerException("LICENSE_EXPIRED");
        }

        public bool UpdateProfile(Profile profile)
        {
            throw new EcmServerException("LICENSE_EXPIRED");
        }

        public bool DeleteProfile(int profileID)
        {
            throw new EcmServerException("LICENSE_EXPIRED");
        }

        #endregion

        #region IUserGroupManager Members

        /// <summary>
        /// The user group queries and edits all throw, whatever ID or UserGroup is passed.
        /// </summary>
        public ICollection<UserGroupInfo> ListUserGroupInfos()
        {
            throw new EcmServerException("LICENSE_EXPIRED");
        }

        public UserGroup GetUserGroup(int userGroupID)
        {
            throw new EcmServerException("LICENSE_EXPIRED");
        }

        public int AddUserGroup(UserGroup userGroup)
        {
            throw new EcmServerException("LICENSE_EXPIRED");
        }

        public bool UpdateUserGroup(UserGroup userGroup)
        {
            throw new EcmServerException("LICENSE_EXPIRED");
        }

        public bool DeleteUserGroup(int userGroupID)
        {
            throw new EcmServerException("LICENSE_EXPIRED");
        }

        #endregion

        #region IDeviceGroupManager Members

        /// <summary>
        /// The device group queries and edits all throw, just as the user group members above do.
        /// </summary>
        public ICollection<DeviceGroupInfo> ListDeviceGroupInfos()
        {
            throw new EcmServerException("LICENSE_EXPIRED");
        }

        public DeviceGroup GetDeviceGroup(int deviceGroupID)
        {
            throw new EcmServerException("LICENSE_EXPIRED");
        }

        public int AddDeviceGroup(DeviceGroup deviceGroup)
        {
            throw new EcmServerException("LICENSE_EXPIRED");
        }

        public bool UpdateDeviceGroup(DeviceGroup deviceGroup)
        {
            throw new EcmServerException("LICENSE_EXPIRED");
        }

        public bool DeleteDeviceGroup(int deviceGroupID)
        {
            throw new EcmServerException("LICENSE_EXPIRED");
        }

        #endregion
    }
}
