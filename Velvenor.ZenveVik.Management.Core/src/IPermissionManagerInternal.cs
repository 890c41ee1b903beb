/*
 * Declares the permission manager's internal contract. It folds role, profile, device group, user
 * group and software collection group management into one disposable object, and adds lookups and
 * checks that mostly take a set of profile IDs. Each of the four Check methods pairs a single-ID
 * overload with a collection overload, and every one of them returns a bool.
 */
using System;
using System.Collections.Generic;
using System.Security.Principal;

using Velvenor.ZenveVik.Management.Common.Permissions;

namespace Velvenor.ZenveVik.Management.Core
{
  public interface IPermissionManagerInternal : IRoleManagerInternal, IProfileManagerInternal, IDeviceGroupManagerInternal, IUserGroupManagerInternal, ISoftwareCollectionGroupManagerInternal, IDisposable
  {
    bool Enabled { get; set; }

    ProfileSettings GetProfileSettings(IEnumerable<string> adGroupSIDs);

    IEnumerable<ProfileConditionValue> ListProfileConditionValues(IEnumerable<int> profileIDs);

    ICollection<ProfileDeviceAccessItem> ListProfileDeviceAccessItems(IEnumerable<int> profileIDs);

    bool CheckUserContext(int userResourceID, IEnumerable<int> profileIDs);

    bool CheckUserContext(IEnumerable<int> userResourceIDs, IEnumerable<int> profileIDs);

    ICollection<ProfileUserAccessItem> ListProfileUserAccessItems(IEnumerable<int> profileIDs);

    bool CheckDeviceContext(int deviceID, IEnumerable<int> profileIDs);

    bool CheckDeviceContext(IEnumerable<int> deviceIDs, IEnumerable<int> profileIDs);

    /// <summary>
    /// Takes candidate device IDs and profile IDs and returns a collection of ints, whereas the
    /// Check overloads reduce their answer to a single bool.
    /// </summary>
    ICollection<int> ListPermittedDeviceIDs(IEnumerable<int> deviceIDs, IEnumerable<int> profileIDs);

    IEnumerable<ProfileDeviceTypeAccessItem> ListProfileDeviceTypeAccessItems(IEnumerable<int> profileIDs);

    bool CheckDeviceTypeContext(int deviceTypeID, IEnumerable<int> profileIDs);

    bool CheckDeviceTypeContext(IEnumerable<int> deviceTypeIDs, IEnumerable<int> profileIDs);

    IEnumerable<ProfileSoftwareCollectionTypeAccessItem> ListProfileSoftwareCollectionTypeAccessItems(IEnumerable<int> profileIDs);

    bool CheckSoftwareCollectionTypeContext(int softwareCollectionTypeID, IEnumerable<int> profileIDs);

    bool CheckSoftwareCollectionTypeContext(IEnumerable<int> softwareCollectionTypeIDs, IEnumerable<int> profileIDs);

    ICollection<Permission> ListPermissions();

    /// <summary>
    /// Does the same lookup as the overload below plus an out bool, permissionExists. As C#
    /// requires for every out parameter, an implementation must assign it before returning
    /// normally.
    /// </summary>
    ICollection<int> ListProfileIDs(string permissionName, WindowsIdentity identity, out bool permissionExists);

    ICollection<int> ListProfileIDs(string permissionName, WindowsIdentity identity);

    IEnumerable<Profile> ListProfiles(IEnumerable<int> profileIDs);
  }
}
