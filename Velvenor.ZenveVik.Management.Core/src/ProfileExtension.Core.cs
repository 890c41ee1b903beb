using Velvenor.ZenveVik.Management.Common;
using Velvenor.ZenveVik.Management.Common.Permissions;
using Velvenor.ZenveVik.Management.DataAccess;
using System;
using System.Linq;

namespace Velvenor.ZenveVik.Management.Core
{
  /// <summary>
  /// Extension methods for Profiles.
  /// </summary>
  internal static class ProfileExtension
  {
    /// <summary>
    /// Converts <paramref name="profileEntity"/> to profile info.
    /// </summary>
    /// <param name="profileEntity">A profile entity.</param>
    /// <returns>A profile info.</returns>
    public static ProfileInfo ToProfileInfo(this DataAccess.Profile profileEntity)
    {
      ProfileInfo profileInfo = new ProfileInfo
      {
        ID = profileEntity.ID,
        Name = profileEntity.Name,
        Description = profileEntity.Description,
        BuiltIn = profileEntity.BuiltIn,
        ADGroupSID = profileEntity.ADGroupSID
      };
      return profileInfo;
    }

    /// <summary>
    /// Converts <paramref name="profileEntity"/> to profile.
    /// </summary>
    /// <param name="profileEntity">A profile entity.</param>
    /// <returns>A profile.</returns>
    public static Common.Permissions.Profile ToProfile(this DataAccess.Profile profileEntity)
    {
      // Role and the device group, user group and software collection group collections are read
      // from the entity, so they must be loaded before the context is disposed.
      Common.Permissions.Profile profile = new Common.Permissions.Profile
      {
        ID = profileEntity.ID,
        Name = profileEntity.Name,
        Description = profileEntity.Description,
        ADGroupSID = profileEntity.ADGroupSID,
        BuiltIn = profileEntity.BuiltIn,
        StagingDoubleAcknowledge = profileEntity.StagingDoubleAcknowledge,
        StagingLimit = profileEntity.StagingLimit,
        StagingLimitWarning = profileEntity.StagingLimitWarning,
        SWAssignmentDeviceLimit = profileEntity.SWAssignmentDeviceLimit,
        SWAssignmentDeviceLimitWarning = profileEntity.SWAssignmentDeviceLimitWarning,
        SWAssignmentUserLimit = profileEntity.SWAssignmentUserLimit,
        SWAssignmentUserLimitWarning = profileEntity.SWAssignmentUserLimitWarning,
        Role = profileEntity.Role.ToRoleInfo(),
        DeviceGroups = profileEntity.DeviceGroup.Select(x => x.ToDeviceGroupInfo()).ToList(),
        UserGroups = profileEntity.UserGroup.Select(x => x.ToUserGroupInfo()).ToList(),
        SoftwareCollectionGroups = profileEntity.SoftwareCollectionGroup.Select(x => x.ToSoftwareCollectionGroupInfo()).ToList()
      };
      return profile;
    }

    /// <summary>
    /// Checks if <paramref name="profile"/> with the given name already exists in <paramref name="context"/>
    /// </summary>
    /// <param name="profile">Profile to add or update.</param>
    /// <param name="context">Database context.</param>
    /// <returns>True or false.</returns>
    public static bool IsNameExisting(this Common.Permissions.Profile profile, ZenveVikEntities context)
    {
      // Names are compared ignoring case, so "Admins" and "admins" collide. The profile's own ID
      // is excluded so an update keeping its name passes; a new profile's ID should match no
      // stored row.
      return context.Profile.Count(p => p.Name.Equals(profile.Name, StringComparison.InvariantCultureIgnoreCase)
        && p.ID != profile.ID) > 0;
    }    
  }
}
