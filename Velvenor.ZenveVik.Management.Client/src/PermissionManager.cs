/*
 * Forwards permission, role, profile, software collection group, user group and device group
 * operations to an IWcfPermissionManager proxy. Every method wraps the proxy call in a Func
 * delegate and passes it to ExecuteFunction, which is inherited from AbstractManager, and returns
 * what that helper returns. Lambdas capture the method arguments, so no remote call happens until
 * ExecuteFunction invokes the delegate. Parameterless calls use a method group instead of a
 * lambda. The class implements three interfaces, so permission, user group and device group
 * callers all share the one proxy held in the manager field.
 */
using System;
using System.Collections.Generic;
using Velvenor.ZenveVik.Management.Common.Permissions;
using Velvenor.ZenveVik.Management.Wcf;

namespace Velvenor.ZenveVik.Management.Client
{
    /// <summary>
    /// IPermissionManager, IUserGroupManager and IDeviceGroupManager are all served by this class,
    /// and every member goes through the same proxy whichever interface it is called through.
    /// </summary>
    internal class PermissionManager : AbstractManager, IPermissionManager, IUserGroupManager, IDeviceGroupManager
    {
        /// <summary>
        /// Set once in the constructor and read by every method. Because it is readonly, all calls
        /// on this instance reach the same proxy object.
        /// </summary>
        private readonly IWcfPermissionManager manager;

        public PermissionManager(IWcfPermissionManager manager)
        {
            this.manager = manager;
        }

        /// <summary>
        /// permissionType is captured by the lambda and forwarded unchanged. The remote call runs
        /// only when ExecuteFunction invokes the delegate, not when the lambda is created.
        /// </summary>
        public AccessControlData GetAccessControlData(PermissionType permissionType)
        {
            Func<AccessControlData> wcfFunction = () => manager.GetAccessControlData(permissionType);
            return ExecuteFunction(wcfFunction);
        }

        public AuthorizedProfileCollection GetAuthorizedProfileCollection()
        {
            // The proxy call takes no arguments, so a method group bound to the manager instance
            // is enough and no lambda is needed.
            Func<AuthorizedProfileCollection> wcfFunction = manager.GetAuthorizedProfileCollection;
            return ExecuteFunction(wcfFunction);
        }

        public ICollection<SoftwareCollectionGroupInfo> ListSoftwareCollectionGroupInfos()
        {
            Func<ICollection<SoftwareCollectionGroupInfo>> wcfFunction = manager.ListSoftwareCollectionGroupInfos;
            return ExecuteFunction(wcfFunction);
        }

        /// <summary>
        /// Software collection groups, roles, profiles, user groups and device groups follow the
        /// same shape. Get takes an int ID, Add returns an int from the proxy, and Update and
        /// Delete return the proxy's bool.
        /// </summary>
        public SoftwareCollectionGroup GetSoftwareCollectionGroup(int softwareCollectionGroupID)
        {
            Func<SoftwareCollectionGroup> wcfFunction = () => manager.GetSoftwareCollectionGroup(softwareCollectionGroupID);
            return ExecuteFunction(wcfFunction);
        }

        /// <summary>
        /// The int comes straight from the proxy's AddSoftwareCollectionGroup. This layer neither
        /// inspects nor validates it.
        /// </summary>
        public int AddSoftwareCollectionGroup(SoftwareCollectionGroup softwareCollectionGroup)
        {
            Func<int> wcfFunction = () => manager.AddSoftwareCollectionGroup(softwareCollectionGroup);
            return ExecuteFunction(wcfFunction);
        }

        /// <summary>
        /// The bool is passed through without interpretation, so its meaning is defined by the
        /// proxy, not here.
        /// </summary>
        public bool UpdateSoftwareCollectionGroup(SoftwareCollectionGroup softwareCollectionGroup)
        {
            Func<bool> wcfFunction = () => manager.UpdateSoftwareCollectionGroup(softwareCollectionGroup);
            return ExecuteFunction(wcfFunction);
        }

        public bool DeleteSoftwareCollectionGroup(int softwareCollectionGroupID)
        {
            Func<bool> wcfFunction = () => manager.DeleteSoftwareCollectionGroup(softwareCollectionGroupID);
            return ExecuteFunction(wcfFunction);
        }

        /// <summary>
        /// The collection comes back as the proxy returns it through ExecuteFunction. This method
        /// makes no copy and does no filtering.
        /// </summary>
        public ICollection<Permission> ListPermissions()
        {
            Func<ICollection<Permission>> wcfFunction = manager.ListPermissions;
            return ExecuteFunction(wcfFunction);
        }

        public ICollection<RoleInfo> ListRoleInfos()
        {
            Func<ICollection<RoleInfo>> wcfFunction = manager.ListRoleInfos;
            return ExecuteFunction(wcfFunction);
        }

        public Role GetRole(int roleID)
        {
            Func<Role> wcfFunction = () => manager.GetRole(roleID);
            return ExecuteFunction(wcfFunction);
        }

        /// <summary>
        /// A null role is forwarded as is. Any argument checking is left to the proxy.
        /// </summary>
        public int AddRole(Role role)
        {
            Func<int> wcfFunction = () => manager.AddRole(role);
            return ExecuteFunction(wcfFunction);
        }

        public bool UpdateRole(Role role)
        {
            Func<bool> wcfFunction = () => manager.UpdateRole(role);
            return ExecuteFunction(wcfFunction);
        }

        public bool DeleteRole(int roleID)
        {
            Func<bool> wcfFunction = () => manager.DeleteRole(roleID);
            return ExecuteFunction(wcfFunction);
        }

        /// <summary>
        /// Roles and groups are listed as RoleInfo, UserGroupInfo and DeviceGroupInfo items, but
        /// profiles are listed as full Profile objects.
        /// </summary>
        public ICollection<Profile> ListProfiles()
        {
            Func<ICollection<Profile>> wcfFunction = manager.ListProfiles;
            return ExecuteFunction(wcfFunction);
        }

        public Profile GetProfile(int profileID)
        {
            Func<Profile> wcfFunction = () => manager.GetProfile(profileID);
            return ExecuteFunction(wcfFunction);
        }

        public int AddProfile(Profile profile)
        {
            Func<int> wcfFunction = () => manager.AddProfile(profile);
            return ExecuteFunction(wcfFunction);
        }

        public bool UpdateProfile(Profile profile)
        {
            Func<bool> wcfFunction = () => manager.UpdateProfile(profile);
            return ExecuteFunction(wcfFunction);
        }

        public bool DeleteProfile(int profileID)
        {
            Func<bool> wcfFunction = () => manager.DeleteProfile(profileID);
            return ExecuteFunction(wcfFunction);
        }

        public ICollection<UserGroupInfo> ListUserGroupInfos()
        {
            Func<ICollection<UserGroupInfo>> wcfFunction = manager.ListUserGroupInfos;
            return ExecuteFunction(wcfFunction);
        }

        public UserGroup GetUserGroup(int userGroupID)
        {
            Func<UserGroup> wcfFunction = () => manager.GetUserGroup(userGroupID);
            return ExecuteFunction(wcfFunction);
        }

        /// <summary>
        /// The whole UserGroup object is captured and sent on. The returned int is the proxy's
        /// result, unchanged.
        /// </summary>
        public int AddUserGroup(UserGroup userGroup)
        {
            Func<int> wcfFunction = () => manager.AddUserGroup(userGroup);
            return ExecuteFunction(wcfFunction);
        }

        public bool UpdateUserGroup(UserGroup userGroup)
        {
            Func<bool> wcfFunction = () => manager.UpdateUserGroup(userGroup);
            return ExecuteFunction(wcfFunction);
        }

        public bool DeleteUserGroup(int userGroupID)
        {
            Func<bool> wcfFunction = () => manager.DeleteUserGroup(userGroupID);
            return ExecuteFunction(wcfFunction);
        }

        /// <summary>
        /// Device groups repeat the user group pattern exactly, down to the int and bool return
        /// types.
        /// </summary>
        public ICollection<DeviceGroupInfo> ListDeviceGroupInfos()
        {
            Func<ICollection<DeviceGroupInfo>> wcfFunction = manager.ListDeviceGroupInfos;
            return ExecuteFunction(wcfFunction);
        }

        public DeviceGroup GetDeviceGroup(int deviceGroupID)
        {
            Func<DeviceGroup> wcfFunction = () => manager.GetDeviceGroup(deviceGroupID);
            return ExecuteFunction(wcfFunction);
        }

        public int AddDeviceGroup(DeviceGroup deviceGroup)
        {
            Func<int> wcfFunction = () => manager.AddDeviceGroup(deviceGroup);
            return ExecuteFunction(wcfFunction);
        }

        public bool UpdateDeviceGroup(DeviceGroup deviceGroup)
        {
            Func<bool> wcfFunction = () => manager.UpdateDeviceGroup(deviceGroup);
            return ExecuteFunction(wcfFunction);
        }

        public bool DeleteDeviceGroup(int deviceGroupID)
        {
            Func<bool> wcfFunction = () => manager.DeleteDeviceGroup(deviceGroupID);
            return ExecuteFunction(wcfFunction);
        }
    }
}
