/*
 * Acts as one entry point for permission data. Create, read, update and delete calls for roles,
 * profiles, device groups, user groups and software collection groups go straight to five
 * sub-managers, all built from the same connection string. The permission queries are answered
 * here against ZenveVikEntities. Most of these public queries reject null arguments, call a
 * protected virtual Do method that opens its own short-lived entity context, and log failures
 * before rethrowing them as EcmServerException with a code. The checks resolve a set of profile
 * IDs against the access views and report whether requested devices, users, device types or
 * software collection types are reachable through those profiles. The profile IDs for a permission
 * are read from a claim on a WindowsIdentity.
 */
using Velvenor.ZenveVik.Management.Common;
using Velvenor.ZenveVik.Management.Common.Permissions;
using Velvenor.ZenveVik.Management.DataAccess;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Reflection;
using System.Security.Principal;
using System.Security.Claims;
using Newtonsoft.Json;
using Profile = Velvenor.ZenveVik.Management.Common.Permissions.Profile;
using DeviceGroup = Velvenor.ZenveVik.Management.Common.Permissions.DeviceGroup;
using UserGroup = Velvenor.ZenveVik.Management.Common.Permissions.UserGroup;
using Role = Velvenor.ZenveVik.Management.Common.Permissions.Role;
using Permission = Velvenor.ZenveVik.Management.Common.Permissions.Permission;
using SoftwareCollectionGroup = Velvenor.ZenveVik.Management.Common.Permissions.SoftwareCollectionGroup;

namespace Velvenor.ZenveVik.Management.Core
{
    /// <summary>
    /// Combines the delegating managers and its own database queries behind
    /// IPermissionManagerInternal. Each Do method is protected virtual, so a subclass can replace a
    /// query while keeping the argument checks and error wrapping of the public method.
    /// </summary>
    public class PermissionManager : Module, IPermissionManagerInternal
    {
        /// <summary>
        /// Each sub-manager is created once in the constructor and never replaced, so all delegated
        /// calls for one entity kind go through the same instance.
        /// </summary>
        private readonly IRoleManagerInternal roleManager;
        private readonly IProfileManagerInternal profileManager;
        private readonly IDeviceGroupManagerInternal deviceGroupManager;
        private readonly IUserGroupManagerInternal userGroupManager;
        private readonly ISoftwareCollectionGroupManagerInternal softwareCollectionGroupManager;

        /// <summary>
        /// The connection string must be stored before the sub-managers are built, because each one
        /// receives ConnectionString. Every ZenveVikEntities context opened later in this class
        /// also uses it.
        /// </summary>
        public PermissionManager(string connectionString)
        {
            ConnectionString = connectionString;

            roleManager = new RoleManager(ConnectionString);
            profileManager = new ProfileManager(ConnectionString);
            deviceGroupManager = new DeviceGroupManager(ConnectionString);
            userGroupManager = new UserGroupManager(ConnectionString);
            softwareCollectionGroupManager = new SoftwareCollectionGroupManager(ConnectionString);
        }

        /// <summary>
        /// Read by every Do method and by ListPermissions to open a new context per call. The
        /// protected setter allows a subclass to change it, but the sub-managers keep the value
        /// they were given at construction.
        /// </summary>
        protected string ConnectionString { get; set; }

        #region Implementation of IRoleManager

        /// <summary>
        /// Lists the role infos.
        /// </summary>
        public ICollection<RoleInfo> ListRoleInfos()
        {
            // Like the other members in these three regions, this passes the call through
            // unchanged. Argument checks, logging and exception handling here are left to the
            // sub-manager.
            return roleManager.ListRoleInfos();
        }

        /// <summary>
        /// Gets the role.
        /// </summary>
        public Role GetRole(int roleID)
        {
            return roleManager.GetRole(roleID);
        }

        /// <summary>
        /// Adds the role.
        /// </summary>
        public int AddRole(Role role)
        {
            return roleManager.AddRole(role);
        }

        /// <summary>
        /// Updates the role.
        /// </summary>
        public bool UpdateRole(Role role)
        {
            return roleManager.UpdateRole(role);
        }

        /// <summary>
        /// Deletes the role.
        /// </summary>
        public bool DeleteRole(int roleID)
        {
            return roleManager.DeleteRole(roleID);
        }

        #endregion

        #region Implementation of IProfileManager

        /// <summary>
        /// Lists the profiles.
        /// </summary>
        public ICollection<Profile> ListProfiles()
        {
            return profileManager.ListProfiles();
        }

        /// <summary>
        /// Gets the profile.
        /// </summary>
        public Profile GetProfile(int profileID)
        {
            return profileManager.GetProfile(profileID);
        }

        /// <summary>
        /// Adds the profile.
        /// </summary>
        public int AddProfile(Profile profile)
        {
            return profileManager.AddProfile(profile);
        }

        /// <summary>
        /// Updates the profile.
        /// </summary>
        public bool UpdateProfile(Profile profile)
        {
            return profileManager.UpdateProfile(profile);
        }

        /// <summary>
        /// Deletes the profile.
        /// </summary>
        public bool DeleteProfile(int profileID)
        {
            return profileManager.DeleteProfile(profileID);
        }

        #endregion

        #region Implementation of IGroupManager

        /// <summary>
        /// Lists the device group infos.
        /// </summary>
        public ICollection<DeviceGroupInfo> ListDeviceGroupInfos()
        {
            return deviceGroupManager.ListDeviceGroupInfos();
        }

        /// <summary>
        /// Gets the device group.
        /// </summary>
        public DeviceGroup GetDeviceGroup(int deviceGroupID)
        {
            return deviceGroupManager.GetDeviceGroup(deviceGroupID);
        }

        /// <summary>
        /// Adds the device group.
        /// </summary>
        public int AddDeviceGroup(DeviceGroup deviceGroup)
        {
            return deviceGroupManager.AddDeviceGroup(deviceGroup);
        }

        /// <summary>
        /// Updates the device group.
        /// </summary>
        public bool UpdateDeviceGroup(DeviceGroup deviceGroup)
        {
            return deviceGroupManager.UpdateDeviceGroup(deviceGroup);
        }

        /// <summary>
        /// Deletes the device group.
        /// </summary>
        public bool DeleteDeviceGroup(int deviceGroupID)
        {
            return deviceGroupManager.DeleteDeviceGroup(deviceGroupID);
        }

        /// <summary>
        /// Lists the user group infos.
        /// </summary>
        public ICollection<UserGroupInfo> ListUserGroupInfos()
        {
            return userGroupManager.ListUserGroupInfos();
        }

        /// <summary>
        /// Overload that narrows the listing to the given profile IDs. No null check is made here,
        /// so the user group manager decides how null or empty input is handled.
        /// </summary>
        public ICollection<UserGroupInfo> ListUserGroupInfos(IEnumerable<int> profileIDs)
        {
            return userGroupManager.ListUserGroupInfos(profileIDs);
        }

        /// <summary>
        /// Lists the user groups.
        /// </summary>
        public ICollection<UserGroup> ListUserGroups()
        {
            return userGroupManager.ListUserGroups();
        }

        /// <summary>
        /// Gets the user group.
        /// </summary>
        public UserGroup GetUserGroup(int userGroupID)
        {
            return userGroupManager.GetUserGroup(userGroupID);
        }

        /// <summary>
        /// Adds the user group.
        /// </summary>
        public int AddUserGroup(UserGroup userGroup)
        {
            return userGroupManager.AddUserGroup(userGroup);
        }

        /// <summary>
        /// Updates the user group.
        /// </summary>
        public bool UpdateUserGroup(UserGroup userGroup)
        {
            return userGroupManager.UpdateUserGroup(userGroup);
        }

        /// <summary>
        /// Deletes the user group.
        /// </summary>
        public bool DeleteUserGroup(int userGroupID)
        {
            return userGroupManager.DeleteUserGroup(userGroupID);
        }

        /// <summary>
        /// Lists the software collection group infos.
        /// </summary>
        public ICollection<SoftwareCollectionGroupInfo> ListSoftwareCollectionGroupInfos()
        {
            return softwareCollectionGroupManager.ListSoftwareCollectionGroupInfos();
        }

        /// <summary>
        /// Gets the software collection group.
        /// </summary>
        public SoftwareCollectionGroup GetSoftwareCollectionGroup(int softwareCollectionGroupID)
        {
            return softwareCollectionGroupManager.GetSoftwareCollectionGroup(softwareCollectionGroupID);
        }

        /// <summary>
        /// Adds the software collection group.
        /// </summary>
        public int AddSoftwareCollectionGroup(SoftwareCollectionGroup softwareCollectionGroup)
        {
            return softwareCollectionGroupManager.AddSoftwareCollectionGroup(softwareCollectionGroup);
        }

        /// <summary>
        /// Updates the software collection group.
        /// </summary>
        public bool UpdateSoftwareCollectionGroup(SoftwareCollectionGroup softwareCollectionGroup)
        {
            return softwareCollectionGroupManager.UpdateSoftwareCollectionGroup(softwareCollectionGroup);
        }

        /// <summary>
        /// Deletes the software collection group.
        /// </summary>
        public bool DeleteSoftwareCollectionGroup(int softwareCollectionGroupID)
        {
            return softwareCollectionGroupManager.DeleteSoftwareCollectionGroup(softwareCollectionGroupID);
        }

        #endregion

        #region Implementation of IPermissionManager

        /// <summary>
        /// Merges the constraint settings of every profile whose ADGroupSID matches one of the
        /// given SIDs into a single ProfileSettings. A null argument throws ArgumentNullException
        /// before anything is logged.
        /// </summary>
        public ProfileSettings GetProfileSettings(IEnumerable<string> adGroupSIDs)
        {
            if (adGroupSIDs == null) throw new ArgumentNullException("adGroupSIDs");

            try
            {
                // If no profile matches any SID, First in DoGetProfileSettings throws
                // InvalidOperationException, which the general catch below turns into an
                // EcmServerException.
                return DoGetProfileSettings(adGroupSIDs);
            }
            catch (EcmServerException ex)
            {
                Log.Error("GetProfileConstraintData failed", ex);

                // An EcmServerException already carries its own code, so it is rethrown as is to
                // keep that code and stack trace.
                throw;
            }
            catch (Exception ex)
            {
                Log.Error("GetProfileConstraintData failed", ex);

                // Any other exception is replaced by a coded EcmServerException with no inner
                // exception, so the original error survives only in the log entry above.
                throw new EcmServerException("GET_PROFILE_CONSTRATINT_FAILED");
            }
        }

        /// <summary>
        /// Returns full profiles for the given IDs. IDs that match no profile are left out without
        /// error, and an empty ID list yields an empty result.
        /// </summary>
        public IEnumerable<Profile> ListProfiles(IEnumerable<int> profileIDs)
        {
            if (profileIDs == null) throw new ArgumentNullException("profileIDs");

            try
            {
                return DoListProfiles(profileIDs);
            }
            catch (EcmServerException ex)
            {
                Log.Error("ListProfiles failed", ex);

                throw;
            }
            catch (Exception ex)
            {
                Log.Error("ListProfiles failed", ex);

                throw new EcmServerException("LIST_PROFILES_FAILED");
            }
        }

        /// <summary>
        /// Lists the device group conditions that belong to the given profiles. This uses the same
        /// two-level error handling as GetProfileSettings: a coded EcmServerException passes
        /// through, and anything else is replaced.
        /// </summary>
        public IEnumerable<ProfileConditionValue> ListProfileConditionValues(IEnumerable<int> profileIDs)
        {
            if (profileIDs == null) throw new ArgumentNullException("profileIDs");

            try
            {
                return DoListProfileConditionValues(profileIDs);
            }
            catch (EcmServerException ex)
            {
                Log.Error("ListProfileConditionValues failed", ex);

                throw;
            }
            catch (Exception ex)
            {
                Log.Error("ListProfileConditionValues failed", ex);

                throw new EcmServerException("LIST_PROFILE_CONDITION_VALUES_FAILED");
            }
        }

        /// <summary>
        /// From this method on, every exception, including an EcmServerException, is wrapped in a
        /// new coded EcmServerException that keeps the original as its inner exception.
        /// </summary>
        public ICollection<ProfileDeviceAccessItem> ListProfileDeviceAccessItems(IEnumerable<int> profileIDs)
        {
            if (profileIDs == null) throw new ArgumentNullException("profileIDs");

            try
            {
                return DoListProfileDeviceAccessItems(profileIDs);
            }
            catch (Exception ex)
            {
                Log.Error("ListProfileDeviceAccessItems failed", ex);

                throw new EcmServerException("LIST_PROFILE_DEVICE_ACCESS_ITEMS_FAILED", ex);
            }
        }

        /// <summary>
        /// Mirrors ListProfileDeviceAccessItems for users, grouping access rows by user resource ID
        /// rather than by device ID.
        /// </summary>
        public ICollection<ProfileUserAccessItem> ListProfileUserAccessItems(IEnumerable<int> profileIDs)
        {
            if (profileIDs == null) throw new ArgumentNullException("profileIDs");

            try
            {
                return DoListProfileUserAccessItems(profileIDs);
            }
            catch (Exception ex)
            {
                Log.Error("ListProfileUserAccessItems failed", ex);

                throw new EcmServerException("LIST_PROFILE_USER_ACCESS_ITEMS_FAILED", ex);
            }
        }

        /// <summary>
        /// Answers whether one user resource is reachable through any of the given profiles. An
        /// empty profile list means no access rows are joined, so the answer is false.
        /// </summary>
        public bool CheckUserContext(int userResourceID, IEnumerable<int> profileIDs)
        {
            if (profileIDs == null) throw new ArgumentNullException("profileIDs");

            try
            {
                return DoCheckUserContext(userResourceID, profileIDs);
            }
            catch (Exception ex)
            {
                Log.Error("CheckUserContext failed", ex);

                throw new EcmServerException("CHECK_USER_CONTEXT_FAILED", ex);
            }
        }

        /// <summary>
        /// Answers whether every one of the given user resources is reachable. Both arguments are
        /// checked for null separately, so the exception names the argument that is missing.
        /// </summary>
        public bool CheckUserContext(IEnumerable<int> userResourceIDs, IEnumerable<int> profileIDs)
        {
            if (userResourceIDs == null) throw new ArgumentNullException("userResourceIDs");
            if (profileIDs == null) throw new ArgumentNullException("profileIDs");

            try
            {
                return DoCheckUserContext(userResourceIDs, profileIDs);
            }
            catch (Exception ex)
            {
                Log.Error("CheckDeviceContext failed", ex);

                throw new EcmServerException("CHECK_USER_CONTEXT_FAILED", ex);
            }
        }

        /// <summary>
        /// Answers whether a single device is reachable through the given profiles, using the
        /// device access view.
        /// </summary>
        public bool CheckDeviceContext(int deviceID, IEnumerable<int> profileIDs)
        {
            if (profileIDs == null) throw new ArgumentNullException("profileIDs");

            try
            {
                return DoCheckDeviceContext(deviceID, profileIDs);
            }
            catch (Exception ex)
            {
                Log.Error("CheckDeviceContext failed", ex);

                throw new EcmServerException("CHECK_DEVICE_CONTEXT_FAILED", ex);
            }
        }

        /// <summary>
        /// Answers whether every device in the list is reachable. An empty device list yields true,
        /// because no requested device is left unmatched.
        /// </summary>
        public bool CheckDeviceContext(IEnumerable<int> deviceIDs, IEnumerable<int> profileIDs)
        {
            if (deviceIDs == null) throw new ArgumentNullException("deviceIDs");
            if (profileIDs == null) throw new ArgumentNullException("profileIDs");

            try
            {
                return DoCheckDeviceContext(deviceIDs, profileIDs);
            }
            catch (Exception ex)
            {
                Log.Error("CheckDeviceContext failed", ex);

                throw new EcmServerException("CHECK_DEVICE_CONTEXT_FAILED", ex);
            }
        }

        /// <summary>
        /// Unlike the Check variants, which answer yes or no for the whole set, this returns the
        /// subset of requested device IDs that the profiles grant, without duplicates.
        /// </summary>
        public ICollection<int> ListPermittedDeviceIDs(IEnumerable<int> deviceIDs, IEnumerable<int> profileIDs)
        {
            if (deviceIDs == null) throw new ArgumentNullException("deviceIDs");
            if (profileIDs == null) throw new ArgumentNullException("profileIDs");

            try
            {
                return DoListPermittedDeviceIDs(deviceIDs, profileIDs);
            }
            catch (Exception ex)
            {
                Log.Error("ListPermittedDeviceIDs failed", ex);

                throw new EcmServerException("LIST_PERMITTED_DEVICEIDS_FAILED", ex);
            }
        }

        /// <summary>
        /// Returns one item per device type reachable through the given profiles, together with the
        /// profiles and device groups that grant it.
        /// </summary>
        public IEnumerable<ProfileDeviceTypeAccessItem> ListProfileDeviceTypeAccessItems(IEnumerable<int> profileIDs)
        {
            if (profileIDs == null) throw new ArgumentNullException("profileIDs");

            try
            {
                return DoListProfileDeviceTypeAccessItems(profileIDs);
            }
            catch (Exception ex)
            {
                Log.Error("ListProfileDeviceTypeAccessItems failed", ex);

                throw new EcmServerException("LIST_PROFILE_DEVICE_TYPE_ACCESS_ITEMS_FAILED", ex);
            }
        }

        /// <summary>
        /// Single-ID check against the device type access view. It has the same shape as the device
        /// and user checks.
        /// </summary>
        public bool CheckDeviceTypeContext(int deviceTypeID, IEnumerable<int> profileIDs)
        {
            if (profileIDs == null) throw new ArgumentNullException("profileIDs");

            try
            {
                return DoCheckDeviceTypeContext(deviceTypeID, profileIDs);
            }
            catch (Exception ex)
            {
                Log.Error("CheckDeviceTypeContext failed", ex);

                throw new EcmServerException("CHECK_DEVICE_TYPE_CONTEXT_FAILED", ex);
            }
        }

        /// <summary>
        /// Set check for device types. It is true only when each distinct requested type ID is
        /// granted.
        /// </summary>
        public bool CheckDeviceTypeContext(IEnumerable<int> deviceTypeIDs, IEnumerable<int> profileIDs)
        {
            if (deviceTypeIDs == null) throw new ArgumentNullException("deviceTypeIDs");
            if (profileIDs == null) throw new ArgumentNullException("profileIDs");

            try
            {
                return DoCheckDeviceTypeContext(deviceTypeIDs, profileIDs);
            }
            catch (Exception ex)
            {
                Log.Error("CheckDeviceTypeContext failed", ex);

                throw new EcmServerException("CHECK_DEVICE_TYPE_CONTEXT_FAILED", ex);
            }
        }

        /// <summary>
        /// Returns one item per software collection type reachable through the given profiles.
        /// </summary>
        public IEnumerable<ProfileSoftwareCollectionTypeAccessItem> ListProfileSoftwareCollectionTypeAccessItems(IEnumerable<int> profileIDs)
        {
            if (profileIDs == null) throw new ArgumentNullException("profileIDs");

            try
            {
                return DoListProfileSoftwareCollectionTypeAccessItems(profileIDs);
            }
            catch (Exception ex)
            {
                Log.Error("ListSoftwareCollectionTypeIDs failed", ex);

                throw new EcmServerException("LIST_PROFILE_SOFTWARE_COLLECTION_TYPE_ACCESS_ITEMS_FAILED", ex);
            }
        }

        /// <summary>
        /// Single-ID check against the software collection type access view.
        /// </summary>
        public bool CheckSoftwareCollectionTypeContext(int softwareCollectionTypeID, IEnumerable<int> profileIDs)
        {
            if (profileIDs == null) throw new ArgumentNullException("profileIDs");

            try
            {
                return DoCheckSoftwareCollectionTypeContext(softwareCollectionTypeID, profileIDs);
            }
            catch (Exception ex)
            {
                Log.Error("CheckSoftwareCollectionTypeContext failed", ex);

                throw new EcmServerException("CHECK_SOFTWARE_COLLECTION_TYPE_FAILED", ex);
            }
        }

        /// <summary>
        /// Set check for software collection types. As with the other set checks, an empty request
        /// list returns true.
        /// </summary>
        public bool CheckSoftwareCollectionTypeContext(IEnumerable<int> softwareCollectionTypeIDs, IEnumerable<int> profileIDs)
        {
            if (softwareCollectionTypeIDs == null) throw new ArgumentNullException("softwareCollectionTypeIDs");
            if (profileIDs == null) throw new ArgumentNullException("profileIDs");

            try
            {
                return DoCheckSoftwareCollectionTypeContext(softwareCollectionTypeIDs, profileIDs);
            }
            catch (Exception ex)
            {
                Log.Error("CheckSoftwareCollectionTypeContext failed", ex);

                throw new EcmServerException("CHECK_SOFTWARE_COLLECTION_TYPE_FAILED", ex);
            }
        }

        #endregion

        #region Implementation of IPermissionManagerInternal

        /// <summary>
        /// Reads every permission row and converts each with ToPermission. No filtering is applied,
        /// so the result is the whole Permission set.
        /// </summary>
        public ICollection<Permission> ListPermissions()
        {
            try
            {
                Log.Debug("ListPermissions");

                var permissions = new List<Permission>();

                // All rows are converted inside the using block, so the context is still open
                // while each row is read. Only the finished list is returned after disposal.
                using (var entities = new ZenveVikEntities(ConnectionString))
                    foreach (var row in entities.Permission)
                        permissions.Add(row.ToPermission());

                Log.DebugFormat("ListPermissions, Count='{0}'", permissions.Count);

                return permissions;
            }
            catch (EcmServerException ex)
            {
                Log.Error("ListPermissions failed", ex);

                throw;
            }
            catch (Exception ex)
            {
                Log.Error("ListPermissions failed", ex);

                throw new EcmServerException("LIST_PERMISSIONS_FAILED");
            }
        }

        /// <summary>
        /// There is no try/catch here, so exceptions from DoListProfileIDs reach the caller
        /// unwrapped.
        /// </summary>
        public ICollection<int> ListProfileIDs(string permissionName, WindowsIdentity identity, out bool permissionExists)
        {
            return DoListProfileIDs(permissionName, identity, out permissionExists);
        }

        /// <summary>
        /// Convenience overload that throws away the permissionExists flag. Callers using it cannot
        /// tell a missing permission apart from a permission claim that lists no profiles, because
        /// both give an empty list.
        /// </summary>
        public ICollection<int> ListProfileIDs(string permissionName, WindowsIdentity identity)
        {
            bool permissionExists;
            return ListProfileIDs(permissionName, identity, out permissionExists);
        }

        #endregion

        /// <summary>
        /// Builds one ProfileSettings from possibly several matching profiles. A limit of zero or
        /// less is read as no limit and replaced by int.MaxValue, so it always outranks a real
        /// limit when the highest value is chosen.
        /// </summary>
        protected virtual ProfileSettings DoGetProfileSettings(IEnumerable<string> adGroupSIDs)
        {
            using (var entities = new ZenveVikEntities(ConnectionString))
            {
                // The outer source is a local IEnumerable<string>, so this is a LINQ-to-Objects
                // join that reads the Profile set from the context. The query is deferred, so each
                // of the four reads below runs it again while the context is open.
                var constraints = from x in adGroupSIDs
                                  join y in entities.Profile on x equals y.ADGroupSID
                                  select new
                                  {
                                      // A SID shared by several profiles produces one row per
                                      // profile, and a SID that appears twice in the input
                                      // duplicates its rows. Duplicates do not change the maximum
                                      // chosen below.
                                      ProfileID = y.ID,
                                      ADGroupSID = y.ADGroupSID,

                                      StagingDoubleAcknowledge = y.StagingDoubleAcknowledge,
                                      StagingLimit = y.StagingLimit > 0 ? y.StagingLimit : int.MaxValue,
                                      StagingLimitWarning = y.StagingLimitWarning > 0 ? y.StagingLimitWarning : int.MaxValue,

                                      SWAssignmentDeviceLimit = y.SWAssignmentDeviceLimit > 0 ? y.SWAssignmentDeviceLimit : int.MaxValue,
                                      SWAssignmentDeviceLimitWarning = y.SWAssignmentDeviceLimitWarning > 0 ? y.SWAssignmentDeviceLimitWarning : int.MaxValue,
                                      SWAssignmentUserLimit = y.SWAssignmentUserLimit > 0 ? y.SWAssignmentUserLimit : int.MaxValue,
                                      SWAssignmentUserLimitWarning = y.SWAssignmentUserLimitWarning > 0 ? y.SWAssignmentUserLimitWarning : int.MaxValue
                                  };

                // Double acknowledge is required if any single matching profile requires it.
                var stagingDoubleAcknowledge = constraints.Count(x => x.StagingDoubleAcknowledge) > 0;
                // For each limit the most permissive profile wins, and its warning value comes
                // from that same profile rather than being maximised on its own. For example,
                // profile A has StagingLimit 50 and warning 40, and profile B has StagingLimit 0
                // and warning 10. B's limit becomes int.MaxValue, so B is chosen, and the result
                // is StagingLimit int.MaxValue with warning 10. On ties, the stable sort keeps the
                // earlier row in join order.
                var stagingLimitConstraint = constraints.OrderByDescending(x => x.StagingLimit).First();
                var swAssignmentDeviceLimitConstraint = constraints.OrderByDescending(x => x.SWAssignmentDeviceLimit).First();
                var swAssignmentUserLimitConstraint = constraints.OrderByDescending(x => x.SWAssignmentUserLimit).First();

                // The three limit pairs can come from three different profiles, because each one
                // is chosen by its own ordering above.
                return new ProfileSettings
                {
                    StagingDoubleAcknowledge = stagingDoubleAcknowledge,
                    StagingLimit = stagingLimitConstraint.StagingLimit,
                    StagingLimitWarning = stagingLimitConstraint.StagingLimitWarning,

                    SWAssignmentDeviceLimit = swAssignmentDeviceLimitConstraint.SWAssignmentDeviceLimit,
                    SWAssignmentDeviceLimitWarning = swAssignmentDeviceLimitConstraint.SWAssignmentDeviceLimitWarning,
                    SWAssignmentUserLimit = swAssignmentUserLimitConstraint.SWAssignmentUserLimit,
                    SWAssignmentUserLimitWarning = swAssignmentUserLimitConstraint.SWAssignmentUserLimitWarning
                };
            }
        }

        /// <summary>
        /// The list is filled inside the using block, so the context is still open while each
        /// entity is converted. Only the list leaves the method.
        /// </summary>
        protected virtual IEnumerable<Profile> DoListProfiles(IEnumerable<int> profileIDs)
        {
            var profiles = new List<Profile>();

            // Contains inside the query filters on the profile IDs. Role, DeviceGroup, UserGroup
            // and SoftwareCollectionGroup are eager-loaded with the same query, so ToProfile can
            // read those navigation properties.
            using (var entities = new ZenveVikEntities(ConnectionString))
                entities.Profile.Include("Role").Include("DeviceGroup").Include("UserGroup").Include("SoftwareCollectionGroup")
                    .Where(x => profileIDs.Contains(x.ID)).ToList().ForEach(x => profiles.Add(x.ToProfile()));

            return profiles;
        }

        /// <summary>
        /// Returns one value per row of v_ProfileCondition for each requested profile ID. A profile
        /// whose device groups carry several conditions yields several values, and a repeated
        /// profile ID repeats its rows.
        /// </summary>
        protected virtual IEnumerable<ProfileConditionValue> DoListProfileConditionValues(IEnumerable<int> profileIDs)
        {
            using (var entities = new ZenveVikEntities(ConnectionString))
            {
                // ToList runs before the context is disposed, which the deferred join needs to
                // enumerate v_ProfileCondition. The stored Type number is cast straight to
                // ConditionType without range checking.
                return (from x in profileIDs
                        join y in entities.v_ProfileCondition on x equals y.ProfileID
                        select new ProfileConditionValue
                        {
                            DeviceGroupID = y.DeviceGroupID,
                            DeviceGroupName = y.DeviceGroupName,

                            ConditionID = y.ConditionID,
                            Name = y.Name,
                            Pattern = y.Pattern,
                            Type = (ConditionType)y.Type
                        }).ToList();
            }
        }

        /// <summary>
        /// Groups the device access rows of the requested profiles by device ID. Each item
        /// therefore lists every profile and device group through which that device is reachable.
        /// </summary>
        protected virtual ICollection<ProfileDeviceAccessItem> DoListProfileDeviceAccessItems(IEnumerable<int> profileIDs)
        {
            using (var entities = new ZenveVikEntities(ConnectionString))
            {
                // The join runs in memory because profileIDs is a local sequence. GroupBy then
                // collects all joined rows per DeviceID.
                var deviceAccessItems = from x in
                                            (from x in profileIDs join y in entities.v_ProfileDeviceAccess on x equals y.ProfileID select y).GroupBy(m => m.DeviceID)
                                        select new ProfileDeviceAccessItem
                                        {
                                            // ProfileIDs and DeviceGroupIDs are parallel lists
                                            // with one entry per joined row. For example, device 9
                                            // reached by profile 1 through groups 4 and 5 gives
                                            // ProfileIDs [1, 1] and DeviceGroupIDs [4, 5].
                                            DeviceID = x.Key,
                                            ProfileIDs = x.Select(y => y.ProfileID).ToList(),
                                            DeviceGroupIDs = x.Select(z => z.DeviceGroupID).ToList()
                                        };

                return deviceAccessItems.ToList();
            }
        }

        /// <summary>
        /// Same grouping as the device version, but it uses v_ProfileUserAccess keyed by
        /// UserResourceID and pairs each profile with a user group ID.
        /// </summary>
        protected virtual ICollection<ProfileUserAccessItem> DoListProfileUserAccessItems(IEnumerable<int> profileIDs)
        {
            using (var entities = new ZenveVikEntities(ConnectionString))
            {
                var userAccessItems = from x in
                                          (from x in profileIDs join y in entities.v_ProfileUserAccess on x equals y.ProfileID select y).GroupBy(m => m.UserResourceID)
                                      select new ProfileUserAccessItem
                                      {
                                          // ProfileIDs and UserGroupIDs are parallel lists built
                                          // from the same grouped rows. A profile repeats once for
                                          // each user group through which it reaches the user.
                                          UserResourceID = x.Key,
                                          ProfileIDs = x.Select(y => y.ProfileID).ToList(),
                                          UserGroupIDs = x.Select(z => z.UserGroupID).ToList()
                                      };

                return userAccessItems.ToList();
            }
        }

        /// <summary>
        /// Collects every device ID granted by the given profiles and tests it for the requested
        /// ID. Distinct only removes repeats and does not change whether the ID is found.
        /// </summary>
        protected virtual bool DoCheckDeviceContext(int deviceID, IEnumerable<int> profileIDs)
        {
            using (var entities = new ZenveVikEntities(ConnectionString))
            {
                var deviceIDsPermitted = from x in profileIDs
                                         join y in entities.v_ProfileDeviceAccess on x equals y.ProfileID
                                         select y.DeviceID;

                // The query is enumerated here while the context is still open, because the using
                // block is left only after Contains returns.
                return deviceIDsPermitted.Distinct().Contains(deviceID);
            }
        }

        /// <summary>
        /// Set-membership check: the result is true only when each distinct requested device ID
        /// appears among the granted IDs.
        /// </summary>
        protected virtual bool DoCheckDeviceContext(IEnumerable<int> deviceIDs, IEnumerable<int> profileIDs)
        {
            // Distinct stops repeated requests from inflating the count compared below. Without
            // it, a request of {5, 5} against granted {5} would give an intersection count of 1
            // against a count of 2 and fail.
            IEnumerable<int> contextDeviceIDs = deviceIDs.Distinct();

            using (var entities = new ZenveVikEntities(ConnectionString))
            {
                var deviceIDsPermitted = from x in profileIDs
                                         join y in entities.v_ProfileDeviceAccess on x equals y.ProfileID
                                         select y.DeviceID;

                var deviceIDsPermittedDistinct = deviceIDsPermitted.Distinct();

                // For example, request {5, 7} against granted {5, 7, 9} gives an intersection of
                // 2, equal to 2, so true. Request {5, 8} gives 1 against 2, so false.
                return contextDeviceIDs.Intersect(deviceIDsPermittedDistinct).Count() == contextDeviceIDs.Count();
            }
        }

        /// <summary>
        /// User version of the single-ID device check. It joins on v_ProfileUserAccess and compares
        /// user resource IDs.
        /// </summary>
        protected virtual bool DoCheckUserContext(int userResourceID, IEnumerable<int> profileIDs)
        {
            using (var entities = new ZenveVikEntities(ConnectionString))
            {
                var userResourceIDsPermitted = from x in profileIDs
                                               join y in entities.v_ProfileUserAccess on x equals y.ProfileID
                                               select y.UserResourceID;

                return userResourceIDsPermitted.Distinct().Contains(userResourceID);
            }
        }

        /// <summary>
        /// User version of the device set check. A user resource ID is accepted only if some
        /// requested profile grants it.
        /// </summary>
        protected virtual bool DoCheckUserContext(IEnumerable<int> userResourceIDs, IEnumerable<int> profileIDs)
        {
            // The distinct request set is compared by count after the intersection, exactly as in
            // the device version.
            IEnumerable<int> contextUserResourceIDs = userResourceIDs.Distinct();

            using (var entities = new ZenveVikEntities(ConnectionString))
            {
                var userResourceIDsPermitted = from x in profileIDs
                                               join y in entities.v_ProfileUserAccess on x equals y.ProfileID
                                               select y.UserResourceID;

                var userResourceIDsPermittedDistinct = userResourceIDsPermitted.Distinct();

                return contextUserResourceIDs.Intersect(userResourceIDsPermittedDistinct).Count() == contextUserResourceIDs.Count();
            }
        }

        /// <summary>
        /// Returns the intersection of the requested device IDs with the granted ones, keeping the
        /// order in which IDs first appear in the request.
        /// </summary>
        protected virtual ICollection<int> DoListPermittedDeviceIDs(IEnumerable<int> deviceIDs, IEnumerable<int> profileIDs)
        {
            IEnumerable<int> contextDeviceIDs = deviceIDs.Distinct();

            using (var entities = new ZenveVikEntities(ConnectionString))
            {
                var deviceIDsPermitted = from x in profileIDs
                                         join y in entities.v_ProfileDeviceAccess on x equals y.ProfileID
                                         select y.DeviceID;

                var deviceIDsPermittedDistinct = deviceIDsPermitted.Distinct();
                // For example, request {3, 5, 3, 8} with granted {5, 3} gives [3, 5]. Duplicates
                // are removed, and 8 is dropped because no profile grants it.
                var intersect = contextDeviceIDs.Intersect(deviceIDsPermittedDistinct);

                return intersect.ToList();
            }
        }

        /// <summary>
        /// Groups device type access rows by DeviceTypeID. Each item lists every profile and device
        /// group pairing through which that type is reachable.
        /// </summary>
        protected virtual IEnumerable<ProfileDeviceTypeAccessItem> DoListProfileDeviceTypeAccessItems(IEnumerable<int> profileIDs)
        {
            using (var entities = new ZenveVikEntities(ConnectionString))
            {
                var deviceTypeAccessItems = from x in
                                                (from x in profileIDs join y in entities.v_ProfileDeviceTypeAccess on x equals y.ProfileID select y).GroupBy(m => m.DeviceTypeID)
                                            select new ProfileDeviceTypeAccessItem
                                            {
                                                // Unlike the device and user versions, ProfileIDs
                                                // and DeviceGroupIDs are lazy projections over the
                                                // in-memory group. They are evaluated each time they
                                                // are enumerated, not copied into lists.
                                                DeviceTypeID = x.Key,
                                                ProfileIDs = x.Select(y => y.ProfileID),
                                                DeviceGroupIDs = x.Select(z => z.DeviceGroupID)
                                            };

                return deviceTypeAccessItems.ToList();
            }
        }

        /// <summary>
        /// Single device type check against v_ProfileDeviceTypeAccess. It is true if any requested
        /// profile grants the type.
        /// </summary>
        protected virtual bool DoCheckDeviceTypeContext(int deviceTypeID, IEnumerable<int> profileIDs)
        {
            using (var entities = new ZenveVikEntities(ConnectionString))
            {
                var deviceTypeIDsPermitted = from x in profileIDs
                                             join y in entities.v_ProfileDeviceTypeAccess on x equals y.ProfileID
                                             select y.DeviceTypeID;

                return deviceTypeIDsPermitted.Distinct().Contains(deviceTypeID);
            }
        }

        /// <summary>
        /// Device type version of the set check. It compares the count of the intersection with the
        /// count of distinct requested type IDs.
        /// </summary>
        protected virtual bool DoCheckDeviceTypeContext(IEnumerable<int> deviceTypeIDs, IEnumerable<int> profileIDs)
        {
            IEnumerable<int> contextDeviceTypeIDs = deviceTypeIDs.Distinct();

            using (var entities = new ZenveVikEntities(ConnectionString))
            {
                var deviceTypeIDsPermitted = from x in profileIDs
                                             join y in entities.v_ProfileDeviceTypeAccess on x equals y.ProfileID
                                             select y.DeviceTypeID;

                var deviceTypeIDsPermittedDistinct = deviceTypeIDsPermitted.Distinct();

                return contextDeviceTypeIDs.Intersect(deviceTypeIDsPermittedDistinct).Count() == contextDeviceTypeIDs.Count();
            }
        }

        /// <summary>
        /// Groups software collection type access rows by SoftwareCollectionTypeID. ProfileIDs and
        /// SoftwareCollectionGroupIDs stay lazy projections over each group, as in the device type
        /// version.
        /// </summary>
        protected virtual IEnumerable<ProfileSoftwareCollectionTypeAccessItem> DoListProfileSoftwareCollectionTypeAccessItems(IEnumerable<int> profileIDs)
        {
            using (var entities = new ZenveVikEntities(ConnectionString))
            {
                var softwareCollectionTypeAccessItems = from x in
                                                            (from x in profileIDs join y in entities.v_ProfileSoftwareCollectionTypeAccess on x equals y.ProfileID select y)
                                                            .GroupBy(m => m.SoftwareCollectionTypeID)
                                                        select new ProfileSoftwareCollectionTypeAccessItem
                                                        {
                                                            SoftwareCollectionTypeID = x.Key,
                                                            ProfileIDs = x.Select(y => y.ProfileID),
                                                            SoftwareCollectionGroupIDs = x.Select(z => z.SoftwareCollectionGroupID)
                                                        };

                return softwareCollectionTypeAccessItems.ToList();
            }
        }

        /// <summary>
        /// Single software collection type check. It is false when the profile list is empty or
        /// none of the profiles grants the type.
        /// </summary>
        protected virtual bool DoCheckSoftwareCollectionTypeContext(int softwareCollectionTypeID, IEnumerable<int> profileIDs)
        {
            using (var entities = new ZenveVikEntities(ConnectionString))
            {
                var softwareCollectionTypeIDsPermitted = from x in profileIDs
                                                         join y in entities.v_ProfileSoftwareCollectionTypeAccess on x equals y.ProfileID
                                                         select y.SoftwareCollectionTypeID;

                return softwareCollectionTypeIDsPermitted.Distinct().Contains(softwareCollectionTypeID);
            }
        }

        /// <summary>
        /// Set check for software collection types. It follows the same rule as the other set
        /// checks: each distinct requested ID must be granted.
        /// </summary>
        protected virtual bool DoCheckSoftwareCollectionTypeContext(IEnumerable<int> softwareCollectionTypeIDs, IEnumerable<int> profileIDs)
        {
            IEnumerable<int> contextSoftwareCollectionTypeIDs = softwareCollectionTypeIDs.Distinct();

            using (var entities = new ZenveVikEntities(ConnectionString))
            {
                var softwareCollectionTypeIDsPermitted = from x in profileIDs
                                                         join y in entities.v_ProfileSoftwareCollectionTypeAccess on x equals y.ProfileID
                                                         select y.SoftwareCollectionTypeID;

                var softwareCollectioTypeIDsPermittedDistinct = softwareCollectionTypeIDsPermitted.Distinct();

                return contextSoftwareCollectionTypeIDs.Intersect(softwareCollectioTypeIDsPermittedDistinct).Count() == contextSoftwareCollectionTypeIDs.Count();
            }
        }

        /// <summary>
        /// Finds the permission claim whose type is ZenveVikServicePermission and whose value
        /// equals the permission name, then reads the profile IDs stored as JSON in that claim's
        /// ProfileIDs property.
        /// </summary>
        protected virtual ICollection<int> DoListProfileIDs(string permissionName, WindowsIdentity identity, out bool permissionExists)
        {
            Log.DebugFormat("ListProfileIDs, permissionName='{0}'", permissionName);

            // SingleOrDefault throws if the identity carries more than one claim with this type
            // and value. A name with no matching claim gives null.
            var claim = identity.Claims.SingleOrDefault(x => x.Type == "ZenveVikServicePermission" && x.Value == permissionName);

            // The out flag lets callers tell a missing permission apart from a present one. The
            // list alone cannot show this, since both can be empty.
            permissionExists = claim != null;

            // With no matching claim, an empty list is returned and no JSON is parsed.
            if (!permissionExists)
                return new List<int>();

            // The indexer throws if the claim has no ProfileIDs property, and malformed JSON makes
            // the deserializer throw. Both propagate unwrapped, because neither this method nor
            // ListProfileIDs catches them.
            var profileIDs = JsonConvert.DeserializeObject<IEnumerable<int>>(claim.Properties["ProfileIDs"]).ToList();

            Log.Debug("ListProfileIDs done");

            return profileIDs;
        }

        #region Fields

        /// <summary>
        /// One static log4net logger shared by all instances. It is named after the declaring type,
        /// which is found by reflection in the static initializer.
        /// </summary>
        private static readonly log4net.ILog Log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        #endregion
    }
}
