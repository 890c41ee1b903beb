namespace Velvenor.ZenveVik.Management.Core
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    using System.Linq;
    using System.Reflection;

    using log4net;
    using Velvenor.ZenveVik.Library.Caching;
    using Velvenor.ZenveVik.Management.Common;
    using Velvenor.ZenveVik.Management.Common.Permissions;
    using Velvenor.ZenveVik.Management.DataAccess;

    using Profile = Velvenor.ZenveVik.Management.Common.Permissions.Profile;

    /// <summary>Profile management.</summary>
    internal class ProfileManager : IProfileManagerInternal
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private string connectionString;
        
        public ProfileManager(string connectionString)
        {
            this.connectionString = connectionString;
        }

        /// <summary>List profiles (without related entities).</summary>
        /// <returns>Returns profile list.</returns>
        /// <exception cref="EcmServerException">Throws EcmServerException in case operation fails.</exception>
        public ICollection<Profile> ListProfiles()
        {
            try
            {
                Log.Debug("ListProfiles");
                List<Profile> result = new List<Profile>();

                // Get database context
                using (ZenveVikEntities context = new ZenveVikEntities(this.connectionString))
                {
                    // Get profiles
                    foreach (Velvenor.ZenveVik.Management.DataAccess.Profile profileEntity in context.Profile.Include("Role").Include("DeviceGroup").Include("UserGroup").Include("SoftwareCollectionGroup"))
                    {
                        result.Add(profileEntity.ToProfile());
                    }
                }

                Log.DebugFormat("ListProfiles, Count='{0}'", result.Count);
                return result;
            }
            catch (EcmServerException ecmEx)
            {
                Log.Error("ListProfiles failed", ecmEx);
                throw;
            }
            catch (Exception ex)
            {
                Log.Error("ListProfiles failed", ex);
                throw new EcmServerException("LIST_PROFILES_FAILED");
            }
        }

        /// <summary>Get profile by ID.</summary>
        /// <param name="profileID">Profile ID.</param>
        /// <returns>Returns requested profile.</returns>
        /// <exception cref="EcmServerException">Throws EcmServerException in case operation fails.</exception>
        public Profile GetProfile(int profileID)
        {
            try
            {
                Log.Debug("GetProfile");
                Profile result;

                // Get database context
                using (ZenveVikEntities context = new ZenveVikEntities(this.connectionString))
                {
                    // Get profile
                    Velvenor.ZenveVik.Management.DataAccess.Profile profileEntity = context.Profile.Include("Role").Include("DeviceGroup").Include("UserGroup").Include("SoftwareCollectionGroup").SingleOrDefault(x => x.ID == profileID);
                    if (profileEntity == null)
                    {
                        throw new EcmServerException("PROFILE_NOT_FOUND");
                    }

                    result = profileEntity.ToProfile();
                    Log.Debug("GetProfile done");
                    return result;
                }
            }
            catch (EcmServerException ecmEx)
            {
                Log.Error("GetProfile failed", ecmEx);
                throw;
            }
            catch (Exception ex)
            {
                Log.Error("GetProfile failed", ex);
                throw new EcmServerException("GET_PROFILE_FAILED");
            }
        }

        /// <summary>Add profile.</summary>
        /// <param name="profile">Profile data.</param>
        /// <returns>Returns profile ID.</returns>
        /// <exception cref="EcmServerException">Throws EcmServerException in case operation fails.</exception>
        public int AddProfile(Profile profile)
        {
            if (profile == null)
            {
                throw new ArgumentNullException("profile");
            }

            try
            {
                Log.Debug("AddProfile");

                // Validate profile
                if (profile.Validate().Any())
                {
                    throw new EcmServerException("PROFILE_NOT_VALID");
                }

                if (profile.BuiltIn) 
                {
                    throw new EcmServerException("ADD_BUILTIN_PROFILE_NOT_VALID");
                }

                // Get database context
                using (ZenveVikEntities context = new ZenveVikEntities(this.connectionString))
                {
                    if (profile.IsNameExisting(context))
                    {
                        throw new EcmServerException("PROFILE_NAME_ALREADY_EXISTS");
                    }

                    // Get role
                    Velvenor.ZenveVik.Management.DataAccess.Role role = context.Role.SingleOrDefault(x => x.ID == profile.Role.ID);
                    if (role == null)
                    {
                        throw new EcmServerException("ROLE_NOT_FOUND");
                    }

                    // Get device group list
                    IEnumerable<Velvenor.ZenveVik.Management.DataAccess.DeviceGroup> deviceGroupList = new List<Velvenor.ZenveVik.Management.DataAccess.DeviceGroup>();
                    if (profile.DeviceGroups != null && profile.DeviceGroups.Any())
                    {
                        deviceGroupList = profile.DeviceGroups.Join(context.DeviceGroup, a => a.ID, b => b.ID, (a, b) => b);
                        if (deviceGroupList.Count() != profile.DeviceGroups.Count())
                        {
                            throw new EcmServerException("DEVICE_GROUP_NOT_FOUND");
                        }
                    }

                    // Get user group list
                    IEnumerable<Velvenor.ZenveVik.Management.DataAccess.UserGroup> userGroupList = new List<Velvenor.ZenveVik.Management.DataAccess.UserGroup>();
                    if (profile.UserGroups != null && profile.UserGroups.Any())
                    {
                        userGroupList = profile.UserGroups.Join(context.UserGroup, a => a.ID, b => b.ID, (a, b) => b);
                        if (userGroupList.Count() != profile.UserGroups.Count())
                        {
                            throw new EcmServerException("USER_GROUP_NOT_FOUND");
                        }
                    }

                    // Get software collection group list
                    IEnumerable<Velvenor.ZenveVik.Management.DataAccess.SoftwareCollectionGroup> softwareCollectionGroupList = new List<Velvenor.ZenveVik.Management.DataAccess.SoftwareCollectionGroup>();
                    if (profile.SoftwareCollectionGroups != null && profile.SoftwareCollectionGroups.Any())
                    {
                        softwareCollectionGroupList = profile.SoftwareCollectionGroups.Join(context.SoftwareCollectionGroup, a => a.ID, b => b.ID, (a, b) => b);
                        if (softwareCollectionGroupList.Count() != profile.SoftwareCollectionGroups.Count())
                        {
                            throw new EcmServerException("SOFTWARE_COLLECTION_GROUP_NOT_FOUND");
                        }
                    }

                    // Prepare entity
                    Velvenor.ZenveVik.Management.DataAccess.Profile profileEntity = new Velvenor.ZenveVik.Management.DataAccess.Profile
                    {
                        Name = profile.Name,
                        Description = profile.Description,
                        ADGroupSID = profile.ADGroupSID,
                        BuiltIn = profile.BuiltIn,
                        StagingDoubleAcknowledge = profile.StagingDoubleAcknowledge,
                        StagingLimit = profile.StagingLimit,
                        StagingLimitWarning = profile.StagingLimitWarning,
                        SWAssignmentDeviceLimit = profile.SWAssignmentDeviceLimit,
                        SWAssignmentDeviceLimitWarning = profile.SWAssignmentDeviceLimitWarning,
                        SWAssignmentUserLimit = profile.SWAssignmentUserLimit,
                        SWAssignmentUserLimitWarning = profile.SWAssignmentUserLimitWarning,
                        Role = role
                    };
                    foreach (Velvenor.ZenveVik.Management.DataAccess.DeviceGroup deviceGroup in deviceGroupList)
                    {
                        profileEntity.DeviceGroup.Add(deviceGroup);
                    }

                    foreach (Velvenor.ZenveVik.Management.DataAccess.UserGroup userGroup in userGroupList)
                    {
                        profileEntity.UserGroup.Add(userGroup);
                    }

                    foreach (Velvenor.ZenveVik.Management.DataAccess.SoftwareCollectionGroup softwarecollectionGroup in softwareCollectionGroupList)
                    {
                        profileEntity.SoftwareCollectionGroup.Add(softwarecollectionGroup);
                    }

                    context.Profile.Add(profileEntity);

                    // Save data
                    if (context.SaveChanges() > 0)
                    {
                        // Clear cache
                        Cache.Instance.Clear();
                    }

                    // Get profile ID
                    int result = profileEntity.ID;
                    Log.Debug("AddProfile done");
                    return result;
                }
            }
            catch (EcmServerException ecmEx)
            {
                Log.Error("AddProfile failed", ecmEx);
                throw;
            }
            catch (Exception ex)
            {
                Log.Error("AddProfile failed", ex);
                throw new EcmServerException("ADD_PROFILE_FAILED");
            }
        }

        /// <summary>Update profile.</summary>
        /// <param name="profile">Profile data.</param>
        /// <returns>Returns true if operation was successful, otherwise false.</returns>
        /// <exception cref="EcmServerException">Throws EcmServerException in case operation fails.</exception>
        public bool UpdateProfile(Profile profile)
        {
            if (profile == null)
            {
                throw new ArgumentNullException("profile");
            }

            try
            {
                Log.Debug("UpdateProfile");

                // Validate profile
                if (profile.Validate().Any())
                {
                    throw new EcmServerException("PROFILE_NOT_VALID");
                }

                // Get database context
                using (ZenveVikEntities context = new ZenveVikEntities(this.connectionString))
                {
                    // Get profile in database
                    Velvenor.ZenveVik.Management.DataAccess.Profile profileEntity = context.Profile.Include("DeviceGroup").Include("UserGroup").Include("SoftwareCollectionGroup").SingleOrDefault(x => x.ID == profile.ID);
                    if (profileEntity == null)
                    {
                        throw new EcmServerException("PROFILE_NOT_FOUND");
                    }

                    if (profileEntity.BuiltIn) 
                    {
                        throw new EcmServerException("UPDATE_BUILTIN_PROFILE_NOT_ALLOWED");
                    }

                    if (profile.IsNameExisting(context))
                    {
                        throw new EcmServerException("PROFILE_NAME_ALREADY_EXISTS");
                    }

                    // Get role
                    Velvenor.ZenveVik.Management.DataAccess.Role role = context.Role.SingleOrDefault(x => x.ID == profile.Role.ID);
                    if (role == null)
                    {
                        throw new EcmServerException("ROLE_NOT_FOUND");
                    }

                    // Get device group list
                    IEnumerable<Velvenor.ZenveVik.Management.DataAccess.DeviceGroup> deviceGroupList = new List<Velvenor.ZenveVik.Management.DataAccess.DeviceGroup>();
                    if (profile.DeviceGroups != null && profile.DeviceGroups.Any())
                    {
                        deviceGroupList = profile.DeviceGroups.Join(context.DeviceGroup, a => a.ID, b => b.ID, (a, b) => b);
                        if (deviceGroupList.Count() != profile.DeviceGroups.Count())
                        {
                            throw new EcmServerException("DEVICE_GROUP_NOT_FOUND");
                        }
                    }

                    // Get user group list
                    IEnumerable<Velvenor.ZenveVik.Management.DataAccess.UserGroup> userGroupList = new List<Velvenor.ZenveVik.Management.DataAccess.UserGroup>();
                    if (profile.UserGroups != null && profile.UserGroups.Any())
                    {
                        userGroupList = profile.UserGroups.Join(context.UserGroup, a => a.ID, b => b.ID, (a, b) => b);
                        if (userGroupList.Count() != profile.UserGroups.Count())
                        {
                            throw new EcmServerException("USER_GROUP_NOT_FOUND");
                        }
                    }

                    // Get software collection group list
                    IEnumerable<Velvenor.ZenveVik.Management.DataAccess.SoftwareCollectionGroup> softwareCollectionGroupList = new List<Velvenor.ZenveVik.Management.DataAccess.SoftwareCollectionGroup>();
                    if (profile.SoftwareCollectionGroups != null && profile.SoftwareCollectionGroups.Any())
                    {
                        softwareCollectionGroupList = profile.SoftwareCollectionGroups.Join(context.SoftwareCollectionGroup, a => a.ID, b => b.ID, (a, b) => b);
                        if (softwareCollectionGroupList.Count() != profile.SoftwareCollectionGroups.Count())
                        {
                            throw new EcmServerException("SOFTWARE_COLLECTION_GROUP_NOT_FOUND");
                        }
                    }

                    // Update properties in the profile entity
                    profileEntity.DeviceGroup.Clear();
                    foreach (Velvenor.ZenveVik.Management.DataAccess.DeviceGroup deviceGroup in deviceGroupList)
                    {
                        profileEntity.DeviceGroup.Add(deviceGroup);
                    }

                    profileEntity.UserGroup.Clear();
                    foreach (Velvenor.ZenveVik.Management.DataAccess.UserGroup userGroup in userGroupList)
                    {
                        profileEntity.UserGroup.Add(userGroup);
                    }

                    profileEntity.SoftwareCollectionGroup.Clear();
                    foreach (Velvenor.ZenveVik.Management.DataAccess.SoftwareCollectionGroup softwarecollectionGroup in softwareCollectionGroupList)
                    {
                        profileEntity.SoftwareCollectionGroup.Add(softwarecollectionGroup);
                    }

                    profileEntity.Name = profile.Name;
                    profileEntity.Description = profile.Description;
                    profileEntity.BuiltIn = profile.BuiltIn;
                    profileEntity.ADGroupSID = profile.ADGroupSID;
                    profileEntity.StagingDoubleAcknowledge = profile.StagingDoubleAcknowledge;
                    profileEntity.StagingLimit = profile.StagingLimit;
                    profileEntity.StagingLimitWarning = profile.StagingLimitWarning;
                    profileEntity.SWAssignmentDeviceLimit = profile.SWAssignmentDeviceLimit;
                    profileEntity.SWAssignmentDeviceLimitWarning = profile.SWAssignmentDeviceLimitWarning;
                    profileEntity.SWAssignmentUserLimit = profile.SWAssignmentUserLimit;
                    profileEntity.SWAssignmentUserLimitWarning = profile.SWAssignmentUserLimitWarning;
                    profileEntity.Role = role;

                    // Save data
                    bool result = context.SaveChanges() > 0;
                    if (result)
                    {
                        // Clear cache
                        Cache.Instance.Clear();
                    }

                    Log.Debug("UpdateProfile done");
                    return result;
                }
            }
            catch (EcmServerException ecmEx)
            {
                Log.Error("UpdateProfile failed", ecmEx);
                throw;
            }
            catch (Exception ex)
            {
                Log.Error("UpdateProfile failed", ex);
                throw new EcmServerException("UPDATE_PROFILE_FAILED");
            }
        }

        /// <summary>Delete profile.</summary>
        /// <param name="profileID">Profile ID.</param>
        /// <returns>Returns true if operation was successful, otherwise false.</returns>
        /// <exception cref="EcmServerException">Throws EcmServerException in case operation fails.</exception>
        public bool DeleteProfile(int profileID)
        {
            try
            {
                Log.Debug("DeleteProfile");

                // Get database context
                using (ZenveVikEntities context = new ZenveVikEntities(this.connectionString))
                {
                    bool result = false;

                    // Get profile in database
                    Velvenor.ZenveVik.Management.DataAccess.Profile profileEntity = context.Profile.Include("DeviceGroup").Include("UserGroup").Include("SoftwareCollectionGroup").SingleOrDefault(x => x.ID == profileID);
                    if (profileEntity != null)
                    {
                        if (profileEntity.BuiltIn) 
                        {
                            throw new EcmServerException("DELETE_BUILTIN_PROFILE_NOT_ALLOWED");
                        }

                        context.Profile.Remove(profileEntity);

                        // Save data
                        result = context.SaveChanges() > 0;
                    }

                    if (result)
                    {
                        // Clear cache
                        Cache.Instance.Clear();
                    }

                    Log.DebugFormat("DeleteProfile done, Deleted='{0}'", result);
                    return result;
                }
            }
            catch (EcmServerException ecmEx)
            {
                Log.Error("DeleteProfile failed", ecmEx);
                throw;
            }
            catch (Exception ex)
            {
                Log.Error("DeleteProfile failed", ex);
                throw new EcmServerException("DELETE_PROFILE_FAILED");
            }
        }
    }
}
