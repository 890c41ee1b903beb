/*
 * Handles permission, role, profile, user-group and device-group administration by forwarding each
 * call to an internal permission manager, adding log4net tracing and, for changes, an audit record
 * that carries the calling Windows user's name. Read calls log their start and end and rethrow any
 * exception. Each add, update and delete reads the caller's identity from the current WCF
 * operation context before its try block, so the catch can still write a failure audit. It also
 * reads the affected object from the manager so the audit holds its stored state.
 * GetAccessControlData and GetAuthorizedProfileCollection work out the caller's groups from
 * identity claims.
 */
namespace Velvenor.ZenveVik.Management.Core
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using System.Security.Principal;
    using System.ServiceModel;
    using Common;
    using Common.Permissions;
    using log4net;

    /// <summary>
    /// The single injected manager must also implement IProfileManagerInternal and
    /// IUserGroupManagerInternal, because several methods cast it to those interfaces; otherwise
    /// those calls throw InvalidCastException.
    /// </summary>
    public class PermissionManagerWrapper : IPermissionManager, IUserGroupManager, IDeviceGroupManager
    {
        private readonly IPermissionManagerInternal permissionManager;
        /// <summary>
        /// Receives the audit entries that the add, update and delete methods write. This is
        /// separate from the log4net diagnostic output.
        /// </summary>
        private readonly ILoggerInternal logger;

        /// <summary>
        /// Stores both dependencies for the object's lifetime. Neither is checked for null here, so
        /// a null one fails only when it is first used.
        /// </summary>
        public PermissionManagerWrapper(IPermissionManagerInternal permissionManager, ILoggerInternal logger)
        {
            this.permissionManager = permissionManager;
            this.logger = logger;
        }

        /// <summary>
        /// A static log4net logger named after this class and shared by all instances. It is used
        /// for debug tracing and error output.
        /// </summary>
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public AccessControlData GetAccessControlData(PermissionType permissionType)
        {
            try
            {
                Log.Debug("GetAccessControlData");
                // Assumes Windows authentication. If the identity is not a WindowsIdentity, the
                // cast yields null, the next line throws, and the general catch wraps that
                // exception.
                var windowsIdentity = OperationContext.Current.ClaimsPrincipal.Identity as WindowsIdentity;
                // Keeps only group SIDs and deny-only SIDs from the claims. Both kinds are passed
                // on, so deny-only groups also reach the assignment lookup and the profile
                // settings.
                var claimGroups = windowsIdentity.Claims.Where(x => x.Type == "http://schemas.microsoft.com/ws/2008/06/identity/claims/groupsid" ||
                    x.Type == "http://schemas.xmlsoap.org/ws/2005/05/identity/claims/denyonlysid").Select(x => x.Value).ToList();

                // A new reader is created on every call. Assignments are looked up by user name,
                // the collected group SIDs and the requested permission type.
                var assignments = PermissionProfileAssignmentReaderFactory.Create().ListPermissionProfileAssignments(windowsIdentity.Name,
                    claimGroups, permissionType);

                ProfileSettings profileSettings = this.permissionManager.GetProfileSettings(claimGroups);
                Log.Debug("GetAccessControlData done");
                return new AccessControlData(assignments, profileSettings);
            }
            catch (EcmServerException ex)
            {
                Log.Error("GetAccessControlData failed", ex);
                throw;
            }
            catch (Exception ex)
            {
                Log.Error("GetAccessControlData failed", ex);
                // Any other exception is logged, then replaced by a server exception built from a
                // fixed error code and the original exception.
                throw new EcmServerException("GET_ACCESS_CONTROL_DATA_FAILED", ex);
            }
        }

        /// <summary>
        /// Unlike GetAccessControlData, this method rethrows every failure unchanged and wraps
        /// nothing.
        /// </summary>
        public AuthorizedProfileCollection GetAuthorizedProfileCollection()
        {
            try
            {
                Log.Debug("GetAuthorizedProfileCollection");
                ((IProfileManagerInternal)this.permissionManager).ListProfiles();
                var windowsIdentity = OperationContext.Current.ClaimsPrincipal.Identity as WindowsIdentity;
                // The manager supplies the profile IDs for the caller's identity, and only those
                // profiles are loaded below.
                var profileIDs = this.permissionManager.ListProfileIDs("GetAccessControlData", windowsIdentity);
                // This is the same SID filter as in GetAccessControlData, so a change to the claim
                // types has to be made in both places.
                var claimGroups = windowsIdentity.Claims.Where(x =>
                    x.Type == "http://schemas.microsoft.com/ws/2008/06/identity/claims/groupsid" ||
                    x.Type == "http://schemas.xmlsoap.org/ws/2005/05/identity/claims/denyonlysid").Select(x => x.Value).ToList();
                var profiles = this.permissionManager.ListProfiles(profileIDs);
                var profileSettings = this.permissionManager.GetProfileSettings(claimGroups);
                Log.Debug("GetAuthorizedProfileCollection done");
                // ToList turns the profiles into a list before they are packed with the settings
                // for the caller.
                return new AuthorizedProfileCollection(profiles.ToList(), profileSettings);
            }
            catch (Exception ex)
            {
                Log.Error("GetAuthorizedProfileCollection failed", ex);
                throw;
            }
        }

        /// <summary>
        /// Read pass-through: returns the manager's result unchanged, writes debug entries around
        /// the call, and logs then rethrows errors. Reads write no audit entry.
        /// </summary>
        public ICollection<SoftwareCollectionGroupInfo> ListSoftwareCollectionGroupInfos()
        {
            try
            {
                Log.Debug("ListSoftwareCollectionGroupInfos");
                var result = this.permissionManager.ListSoftwareCollectionGroupInfos();
                Log.Debug("ListSoftwareCollectionGroupInfos done");
                return result;
            }
            catch (Exception ex)
            {
                Log.Error("ListSoftwareCollectionGroupInfos failed", ex);
                throw;
            }
        }

        /// <summary>
        /// Read pass-through for one group by ID. A missing ID behaves however the manager decides.
        /// </summary>
        public SoftwareCollectionGroup GetSoftwareCollectionGroup(int softwareCollectionGroupID)
        {
            try
            {
                Log.Debug("GetSoftwareCollectionGroup");
                var result = this.permissionManager.GetSoftwareCollectionGroup(softwareCollectionGroupID);
                Log.Debug("GetSoftwareCollectionGroup done");
                return result;
            }
            catch (Exception ex)
            {
                Log.Error("GetSoftwareCollectionGroup failed", ex);
                throw;
            }
        }

        /// <summary>
        /// Identity is read before the try so the catch can name the user in the failure audit.
        /// After the add, the new ID is used to read the group back, so the audit records the
        /// stored object rather than the caller's input.
        /// </summary>
        public int AddSoftwareCollectionGroup(SoftwareCollectionGroup softwareCollectionGroup)
        {
            var windowsIdentity = OperationContext.Current.ClaimsPrincipal.Identity as WindowsIdentity;
            try
            {
                Log.Debug("AddSoftwareCollectionGroup");
                var result = this.permissionManager.AddSoftwareCollectionGroup(softwareCollectionGroup);
                var newSoftwareCollectionGroup = this.permissionManager.GetSoftwareCollectionGroup(result);
                // If the read-back or this audit call throws, control also reaches the catch, so
                // the caller gets an exception even though the group was already added.
                this.logger.LogInfo(windowsIdentity.Name, ActionType.AddSoftwareCollectionGroup, newSoftwareCollectionGroup.ID, newSoftwareCollectionGroup);
                Log.Debug("AddSoftwareCollectionGroup done");
                return result;
            }
            catch (Exception ex)
            {
                // A failed add has no ID, so the audit gets null for the ID and the submitted
                // object.
                this.logger.LogError(windowsIdentity.Name, ActionType.AddSoftwareCollectionGroup, null, softwareCollectionGroup, ex.Message);
                Log.Error("AddSoftwareCollectionGroup failed", ex);
                throw;
            }
        }

        /// <summary>
        /// The bool comes from the manager's update. The group is then read back by the
        /// caller-supplied ID so the audit holds its stored state.
        /// </summary>
        public bool UpdateSoftwareCollectionGroup(SoftwareCollectionGroup softwareCollectionGroup)
        {
            var windowsIdentity = OperationContext.Current.ClaimsPrincipal.Identity as WindowsIdentity;
            try
            {
                Log.Debug("UpdateSoftwareCollectionGroup");
                var result = this.permissionManager.UpdateSoftwareCollectionGroup(softwareCollectionGroup);
                var newSoftwareCollectionGroup = this.permissionManager.GetSoftwareCollectionGroup(softwareCollectionGroup.ID);
                this.logger.LogInfo(windowsIdentity.Name, ActionType.UpdateSoftwareCollectionGroup, newSoftwareCollectionGroup.ID, newSoftwareCollectionGroup);
                Log.Debug("UpdateSoftwareCollectionGroup done");
                return result;
            }
            catch (Exception ex)
            {
                // On failure, the audit uses the submitted object and its own ID.
                this.logger.LogError(windowsIdentity.Name, ActionType.UpdateSoftwareCollectionGroup, softwareCollectionGroup.ID, softwareCollectionGroup, ex.Message);
                Log.Error("UpdateSoftwareCollectionGroup failed", ex);
                throw;
            }
        }

        /// <summary>
        /// The group is read before deletion so the audit can record what was removed. If that read
        /// throws, the delete call is never made.
        /// </summary>
        public bool DeleteSoftwareCollectionGroup(int softwareCollectionGroupID)
        {
            var windowsIdentity = OperationContext.Current.ClaimsPrincipal.Identity as WindowsIdentity;
            try
            {
                Log.Debug("DeleteSoftwareCollectionGroup");
                var softwareCollectionGroup = this.permissionManager.GetSoftwareCollectionGroup(softwareCollectionGroupID);
                var result = this.permissionManager.DeleteSoftwareCollectionGroup(softwareCollectionGroupID);
                this.logger.LogInfo(windowsIdentity.Name, ActionType.DeleteSoftwareCollectionGroup, softwareCollectionGroup.ID, softwareCollectionGroup);
                Log.Debug("DeleteSoftwareCollectionGroup done");
                return result;
            }
            catch (Exception ex)
            {
                // On failure only the requested ID is known, so the audited object is null.
                this.logger.LogError(windowsIdentity.Name, ActionType.DeleteSoftwareCollectionGroup, softwareCollectionGroupID,  null,  ex.Message);
                Log.Error("DeleteSoftwareCollectionGroup failed", ex);
                throw;
            }
        }

        /// <summary>
        /// Read pass-through, like the other list and get calls.
        /// </summary>
        public ICollection<Permission> ListPermissions()
        {
            try
            {
                Log.Debug("ListPermissions");
                var result = this.permissionManager.ListPermissions();
                Log.Debug("ListPermissions done");
                return result;
            }
            catch (Exception ex)
            {
                Log.Error("ListPermissions failed", ex);
                throw;
            }
        }

        /// <summary>
        /// Read pass-through for the role summaries.
        /// </summary>
        public ICollection<RoleInfo> ListRoleInfos()
        {
            try
            {
                Log.Debug("ListRoleInfos");
                var result = this.permissionManager.ListRoleInfos();
                Log.Debug("ListRoleInfos done");
                return result;
            }
            catch (Exception ex)
            {
                Log.Error("ListRoleInfos failed", ex);
                throw;
            }
        }

        /// <summary>
        /// Read pass-through for a single role by ID.
        /// </summary>
        public Role GetRole(int roleID)
        {
            try
            {
                Log.Debug("GetRole");
                var result = this.permissionManager.GetRole(roleID);
                Log.Debug("GetRole done");
                return result;
            }
            catch (Exception ex)
            {
                Log.Error("GetRole failed", ex);
                throw;
            }
        }

        /// <summary>
        /// Follows the same add, read-back and audit order as AddSoftwareCollectionGroup. The
        /// returned value is the new role ID from the manager.
        /// </summary>
        public int AddRole(Role role)
        {
            var windowsIdentity = OperationContext.Current.ClaimsPrincipal.Identity as WindowsIdentity;
            try
            {
                Log.Debug("AddRole");
                var result = this.permissionManager.AddRole(role);
                var newrole = this.permissionManager.GetRole(result);
                this.logger.LogInfo(windowsIdentity.Name, ActionType.AddRole, newrole.ID, newrole);
                Log.Debug("AddRole done");
                return result;
            }
            catch (Exception ex)
            {
                // A failed add has no ID yet, so the audit gets null and the submitted role.
                this.logger.LogError(windowsIdentity.Name, ActionType.AddRole, null, role, ex.Message);
                Log.Error("AddRole failed", ex);
                throw;
            }
        }

        /// <summary>
        /// The role is read back by role.ID after the update, so the audit holds the stored
        /// version.
        /// </summary>
        public bool UpdateRole(Role role)
        {
            var windowsIdentity = OperationContext.Current.ClaimsPrincipal.Identity as WindowsIdentity;
            try
            {
                Log.Debug("UpdateRole");
                var result = this.permissionManager.UpdateRole(role);
                var newrole = this.permissionManager.GetRole(role.ID);
                this.logger.LogInfo(windowsIdentity.Name, ActionType.UpdateRole, newrole.ID, newrole);
                Log.Debug("UpdateRole done");
                return result;
            }
            catch (Exception ex)
            {
                this.logger.LogError(windowsIdentity.Name, ActionType.UpdateRole, role.ID, role, ex.Message);
                Log.Error("UpdateRole failed", ex);
                throw;
            }
        }

        /// <summary>
        /// The role is read before deletion to keep a copy for the audit. If that read throws, the
        /// role is not deleted.
        /// </summary>
        public bool DeleteRole(int roleID)
        {
            var windowsIdentity = OperationContext.Current.ClaimsPrincipal.Identity as WindowsIdentity;
            try
            {
                Log.Debug("DeleteRole");
                var role = this.permissionManager.GetRole(roleID);
                var result = this.permissionManager.DeleteRole(roleID);
                this.logger.LogInfo(windowsIdentity.Name, ActionType.DeleteRole, role.ID, role);
                Log.Debug("DeleteRole done");
                return result;
            }
            catch (Exception ex)
            {
                // On failure the audit gets the requested ID and a null role.
                this.logger.LogError(windowsIdentity.Name, ActionType.DeleteRole, roleID, null, ex.Message);
                Log.Error("DeleteRole failed", ex);
                throw;
            }
        }

        /// <summary>
        /// Calls through IProfileManagerInternal rather than the main interface, so the injected
        /// manager must implement it.
        /// </summary>
        public ICollection<Profile> ListProfiles()
        {
            try
            {
                Log.Debug("ListProfiles");
                var result = ((IProfileManagerInternal)this.permissionManager).ListProfiles();
                Log.Debug("ListProfiles done");
                return result;
            }
            catch (Exception ex)
            {
                Log.Error("ListProfiles failed", ex);
                throw;
            }
        }

        /// <summary>
        /// Read pass-through for a single profile by ID.
        /// </summary>
        public Profile GetProfile(int profileID)
        {
            try
            {
                Log.Debug("GetProfile");
                var result = this.permissionManager.GetProfile(profileID);
                Log.Debug("GetProfile done");
                return result;
            }
            catch (Exception ex)
            {
                Log.Error("GetProfile failed", ex);
                throw;
            }
        }

        /// <summary>
        /// The profile is read back by the new ID so the audit records the stored profile.
        /// </summary>
        public int AddProfile(Profile profile)
        {
            var windowsIdentity = OperationContext.Current.ClaimsPrincipal.Identity as WindowsIdentity;
            try
            {
                Log.Debug("AddProfile");
                var result = this.permissionManager.AddProfile(profile);
                var newProfile = this.permissionManager.GetProfile(result);
                this.logger.LogInfo(windowsIdentity.Name, ActionType.AddProfile, newProfile.ID, newProfile);
                Log.Debug("AddProfile done");
                return result;
            }
            catch (Exception ex)
            {
                // A failed add is audited with a null ID and the submitted profile.
                this.logger.LogError(windowsIdentity.Name, ActionType.AddProfile, null, profile, ex.Message);
                Log.Error("AddProfile failed", ex);
                throw;
            }
        }

        /// <summary>
        /// The profile is read back by its submitted ID after the update, so the audit holds the
        /// stored state.
        /// </summary>
        public bool UpdateProfile(Profile profile)
        {
            var windowsIdentity = OperationContext.Current.ClaimsPrincipal.Identity as WindowsIdentity;
            try
            {
                Log.Debug("UpdateProfile");
                var result = this.permissionManager.UpdateProfile(profile);
                var newProfile = this.permissionManager.GetProfile(profile.ID);
                this.logger.LogInfo(windowsIdentity.Name, ActionType.UpdateProfile, newProfile.ID, newProfile);
                Log.Debug("UpdateProfile done");
                return result;
            }
            catch (Exception ex)
            {
                this.logger.LogError(windowsIdentity.Name, ActionType.UpdateProfile, profile.ID, profile, ex.Message);
                Log.Error("UpdateProfile failed", ex);
                throw;
            }
        }

        /// <summary>
        /// The profile is read before deletion so the audit can record it. If that read fails, no
        /// delete is attempted.
        /// </summary>
        public bool DeleteProfile(int profileID)
        {
            var windowsIdentity = OperationContext.Current.ClaimsPrincipal.Identity as WindowsIdentity;
            try
            {
                Log.Debug("DeleteProfile");
                var profile = this.permissionManager.GetProfile(profileID);
                var result =  this.permissionManager.DeleteProfile(profileID);
                this.logger.LogInfo(windowsIdentity.Name, ActionType.DeleteProfile, profile.ID, profile);
                Log.Debug("DeleteProfile done");
                return result;
            }
            catch (Exception ex)
            {
                // On failure the audit receives null as the ID and the requested profile ID as the
                // object.
                this.logger.LogError(windowsIdentity.Name, ActionType.DeleteProfile, null, profileID, ex.Message);
                Log.Error("DeleteProfile failed", ex);
                throw;
            }
        }

        /// <summary>
        /// Calls through IUserGroupManagerInternal, so the injected manager must also implement
        /// that interface.
        /// </summary>
        public ICollection<UserGroupInfo> ListUserGroupInfos()
        {
            try
            {
                Log.Debug("ListUserGroupInfos");
                var result = ((IUserGroupManagerInternal)this.permissionManager).ListUserGroupInfos();
                Log.Debug("ListUserGroupInfos done");
                return result;
            }
            catch (Exception ex)
            {
                Log.Error("ListUserGroupInfos failed", ex);
                throw;
            }
        }

        /// <summary>
        /// Read pass-through for a single user group. The identity read here is not used
        /// afterwards.
        /// </summary>
        public UserGroup GetUserGroup(int userGroupID)
        {
            var windowsIdentity = OperationContext.Current.ClaimsPrincipal.Identity;
            try
            {
                Log.Debug("GetUserGroup");
                var result = this.permissionManager.GetUserGroup(userGroupID);
                Log.Debug("GetUserGroup done");
                return result;
            }
            catch (Exception ex)
            {
                Log.Error("GetUserGroup failed", ex);
                throw;
            }
        }

        /// <summary>
        /// After the add, the parameter is replaced with the stored group. A failure in the add
        /// itself audits the caller's input, while a failure in the read-back or audit call audits
        /// whatever the parameter holds at that point.
        /// </summary>
        public int AddUserGroup(UserGroup userGroup)
        {
            var windowsIdentity = OperationContext.Current.ClaimsPrincipal.Identity as WindowsIdentity;
            try
            {
                Log.Debug("AddUserGroup");
                var userGroupID = this.permissionManager.AddUserGroup(userGroup);
                userGroup = this.permissionManager.GetUserGroup(userGroupID);
                this.logger.LogInfo(windowsIdentity.Name, ActionType.AddUserGroup, userGroupID, userGroup);
                Log.Debug("AddUserGroup done");
                return userGroupID;
            }
            catch (Exception ex)
            {
                this.logger.LogError(windowsIdentity.Name, ActionType.AddUserGroup, null, userGroup, ex.Message);
                Log.Error("AddUserGroup failed", ex);
                throw;
            }
        }

        /// <summary>
        /// userGroup is replaced with the stored copy after the update. A failure in the update
        /// itself audits the submitted group, while a later failure audits the reread one.
        /// </summary>
        public bool UpdateUserGroup(UserGroup userGroup)
        {
            var windowsIdentity = OperationContext.Current.ClaimsPrincipal.Identity as WindowsIdentity;
            try
            {
                Log.Debug("UpdateUserGroup");
                var result = this.permissionManager.UpdateUserGroup(userGroup);
                userGroup = this.permissionManager.GetUserGroup(userGroup.ID);
                this.logger.LogInfo(windowsIdentity.Name, ActionType.UpdateUserGroup, userGroup.ID, userGroup);
                Log.Debug("UpdateUserGroup done");
                return result;
            }
            catch (Exception ex)
            {
                this.logger.LogError(windowsIdentity.Name, ActionType.UpdateUserGroup, userGroup.ID, userGroup, ex.Message);
                Log.Error("UpdateUserGroup failed", ex);
                throw;
            }
        }

        /// <summary>
        /// The group is read before deletion so the audit keeps a copy. If that read throws,
        /// nothing is deleted.
        /// </summary>
        public bool DeleteUserGroup(int userGroupID)
        {
            var windowsIdentity = OperationContext.Current.ClaimsPrincipal.Identity as WindowsIdentity;
            try
            {
                Log.Debug("DeleteUserGroup");
                var userGroup = this.permissionManager.GetUserGroup(userGroupID);
                var result = this.permissionManager.DeleteUserGroup(userGroupID);
                this.logger.LogInfo(windowsIdentity.Name, ActionType.DeleteUserGroup, userGroup.ID, userGroup);
                Log.Debug("DeleteUserGroup done");
                return result;
            }
            catch (Exception ex)
            {
                // On failure only the requested ID is known, so the audited object is null.
                this.logger.LogError(windowsIdentity.Name, ActionType.DeleteUserGroup, userGroupID, null, ex.Message);
                Log.Error("DeleteUserGroup failed", ex);
                throw;
            }
        }

        /// <summary>
        /// Read pass-through for the device group summaries.
        /// </summary>
        public ICollection<DeviceGroupInfo> ListDeviceGroupInfos()
        {
            try
            {
                Log.Debug("ListDeviceGroupInfos");
                var result = this.permissionManager.ListDeviceGroupInfos();
                Log.Debug("ListDeviceGroupInfos done");
                return result;
            }
            catch (Exception ex)
            {
                Log.Error("ListDeviceGroupInfos failed", ex);
                throw;
            }
        }

        /// <summary>
        /// Read pass-through for a single device group by ID.
        /// </summary>
        public DeviceGroup GetDeviceGroup(int deviceGroupID)
        {
            try
            {
                Log.Debug("GetDeviceGroup");
                var result = this.permissionManager.GetDeviceGroup(deviceGroupID);
                Log.Debug("GetDeviceGroup done");
                return result;
            }
            catch (Exception ex)
            {
                Log.Error("GetDeviceGroup failed", ex);
                throw;
            }
        }

        /// <summary>
        /// param holds the group read back by its new ID. For example, if the manager returns 12,
        /// group 12 is read and audited under ID 12.
        /// </summary>
        public int AddDeviceGroup(DeviceGroup deviceGroup)
        {
            var windowsIdentity = OperationContext.Current.ClaimsPrincipal.Identity as WindowsIdentity;
            try
            {
                Log.Debug("AddDeviceGroup");
                var result = this.permissionManager.AddDeviceGroup(deviceGroup);
                var param = this.permissionManager.GetDeviceGroup(result);
                this.logger.LogInfo(windowsIdentity.Name, ActionType.AddDeviceGroup, param.ID, param);
                Log.Debug("AddDeviceGroup done");
                return result;
            }
            catch (Exception ex)
            {
                // A failed add is audited with a null ID and the submitted device group.
                this.logger.LogError(windowsIdentity.Name, ActionType.AddDeviceGroup, null, deviceGroup, ex.Message);
                Log.Error("AddDeviceGroup failed", ex);
                throw;
            }
        }

        /// <summary>
        /// After the update, the group is read back by the caller's ID so the audit holds the
        /// stored state.
        /// </summary>
        public bool UpdateDeviceGroup(DeviceGroup deviceGroup)
        {
            var windowsIdentity = OperationContext.Current.ClaimsPrincipal.Identity as WindowsIdentity;
            try
            {
                Log.Debug("UpdateDeviceGroup");
                var result = this.permissionManager.UpdateDeviceGroup(deviceGroup);
                var param = this.permissionManager.GetDeviceGroup(deviceGroup.ID);
                this.logger.LogInfo(windowsIdentity.Name, ActionType.UpdateDeviceGroup, param.ID, param);
                Log.Debug("UpdateDeviceGroup done");
                return result;
            }
            catch (Exception ex)
            {
                this.logger.LogError(windowsIdentity.Name, ActionType.UpdateDeviceGroup, deviceGroup.ID, deviceGroup, ex.Message);
                Log.Error("UpdateDeviceGroup failed", ex);
                throw;
            }
        }

        /// <summary>
        /// The group is read before deletion so the audit can record it. If that read throws, no
        /// delete happens.
        /// </summary>
        public bool DeleteDeviceGroup(int deviceGroupID)
        {
            var windowsIdentity = OperationContext.Current.ClaimsPrincipal.Identity as WindowsIdentity;
            try
            {
                Log.Debug("DeleteDeviceGroup");
                var param = this.permissionManager.GetDeviceGroup(deviceGroupID);
                var result = this.permissionManager.DeleteDeviceGroup(deviceGroupID);
                this.logger.LogInfo(windowsIdentity.Name, ActionType.DeleteDeviceGroup, param.ID, param);
                Log.Debug("DeleteDeviceGroup done");
                return result;
            }
            catch (Exception ex)
            {
                // On failure the audit gets the requested ID and a null object.
                this.logger.LogError(windowsIdentity.Name, ActionType.DeleteDeviceGroup, deviceGroupID, null, ex.Message);
                Log.Error("DeleteDeviceGroup failed", ex);
                throw;
            }
        }
    }
}
