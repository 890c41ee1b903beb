/*
 * Reads the primary users that the SCCM proxy reports, either for one named device or for all
 * devices grouped by device resource ID, and turns each into a UserInfo. When a caller identity is
 * given, the permission manager first resolves the caller's profile IDs for the "ListUsers" action
 * and then their user access items. Only users whose resource ID matches an access item's
 * UserResourceID are returned, and no access items means an empty result. A null identity skips
 * the permission check and returns every primary user.
 */
using Velvenor.ZenveVik.Management.Common.Users;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Security.Principal;
using Velvenor.ZenveVik.Management.Sccm;
using log4net;

namespace Velvenor.ZenveVik.Management.Core
{
    public class PrimaryUserReader : IPrimaryUserReader
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private IPermissionManagerInternal permissionManager;

        private readonly ISccmProxy sccmProxy;

        /// <summary>
        /// Both dependencies are required; a null argument throws ArgumentNullException naming the
        /// parameter.
        /// </summary>
        public PrimaryUserReader(IPermissionManagerInternal permissionManager, ISccmProxy sccmProxy)
        {
            if (permissionManager == null)
            {
                throw new ArgumentNullException("permissionManager");
            }
            if (sccmProxy == null)
            {
                throw new ArgumentNullException("sccmProxy");
            }
            this.permissionManager = permissionManager;
            this.sccmProxy = sccmProxy;
        }

        public ICollection<UserInfo> ListSccmPrimaryUsers(string deviceName, WindowsIdentity identity)
        {
            if (identity != null)
            {
                var profileIDs = permissionManager.ListProfileIDs("ListUsers", identity);
                var accessItems = permissionManager.ListProfileUserAccessItems(profileIDs);
                // With no access items the caller may see no users, so the proxy is never queried
                // and an empty list comes back.
                if (accessItems.Any())
                {
                    var primaryUsers =
                        sccmProxy.ListPrimaryUsers(deviceName)
                        .Select(x => new UserInfo() { ResourceID = x.ResourceID, FullName = x.FullName, UserName = x.UserName, DomainName = x.DomainName, UniqueUserName = x.UniqueUserName });
                        
                    // The join yields one user per matching access item, so users with no matching
                    // item are dropped, and a user matched by two access items with the same
                    // UserResourceID appears twice; e.g. access items for IDs 5 and 9 against
                    // primary users 5 and 7 give only user 5.
                    var permittedUsers = accessItems.Join(primaryUsers, accessItem => accessItem.UserResourceID, primaryUser => primaryUser.ResourceID, (accessItem, primaryUser) => primaryUser).ToList();
                    
                    return permittedUsers;
                }
                //else return empty list
                return new List<UserInfo>();
            }
            else
            {
                // Without an identity every primary user of the device is returned unfiltered.
                var primaryUsers =
                    sccmProxy.ListPrimaryUsers(deviceName)
                    .Select(x => new UserInfo() { ResourceID = x.ResourceID, FullName = x.FullName, UserName = x.UserName, DomainName = x.DomainName, UniqueUserName = x.UniqueUserName }).ToList();
                return primaryUsers;
            }
        }

        public Dictionary<int, List<UserInfo>> ListSccmPrimaryUsers(WindowsIdentity identity)
        {
            // The full primary user list for all devices is fetched before the identity check, so
            // it is read even when the caller turns out to have no access items.
            var primaryUserItems = sccmProxy.ListPrimaryUsers();
            if (identity != null)
            {
                var profileIDs = permissionManager.ListProfileIDs("ListUsers", identity);
                var accessItems = permissionManager.ListProfileUserAccessItems(profileIDs);
                if (accessItems.Any())
                {
                    // Permitted users are grouped by DeviceResourceID into one list per device;
                    // e.g. users on devices 3, 3 and 8 give key 3 with two users and key 8 with
                    // one, and a device with no permitted user gets no key at all.
                    var permittedDataItems =
                        accessItems.Join(primaryUserItems, accessItem => accessItem.UserResourceID, primaryUser => primaryUser.ResourceID, (accessItem, primaryUser) => primaryUser)
                        .GroupBy(x => x.DeviceResourceID).ToDictionary(x => x.Key, y => y.Select(x => new UserInfo() { ResourceID = x.ResourceID, FullName = x.FullName, UserName = x.UserName, DomainName = x.DomainName, UniqueUserName = x.UniqueUserName }).ToList());
                    return permittedDataItems;
                }
                return new Dictionary<int, List<UserInfo>>();
            }
            else
            {
                // Without an identity all devices and their users are grouped the same way with no
                // filtering.
                var dataItems = primaryUserItems
                    .GroupBy(x => x.DeviceResourceID).ToDictionary(x => x.Key, y => y.Select(x => new UserInfo() { ResourceID = x.ResourceID, FullName = x.FullName, UserName = x.UserName, DomainName = x.DomainName, UniqueUserName = x.UniqueUserName }).ToList());
                return dataItems;
            }
        }
    }
}
