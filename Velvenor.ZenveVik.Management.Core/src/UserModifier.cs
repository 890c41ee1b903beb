using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using log4net;
using Velvenor.ZenveVik.Management.Common.Users;
using Velvenor.ZenveVik.Management.Sccm;
using User = Velvenor.ZenveVik.Management.Common.Users.User;

namespace Velvenor.ZenveVik.Management.Core
{
    internal class UserModifier : IUserModifier
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private readonly ISccmProxy sccmProxy;
        private readonly IUserReader userReader;
        private readonly IUserItemReader userItemReader;
        private readonly IUserDeviceRelationWriter userDeviceRelationWriter;

        public UserModifier(ISccmProxy sccmProxy, IUserReader userReader, IUserItemReader userItemReader, IUserDeviceRelationWriter userDeviceRelationWriter)
        {
            this.sccmProxy = sccmProxy;
            this.userReader = userReader;
            this.userItemReader = userItemReader;
            this.userDeviceRelationWriter = userDeviceRelationWriter;
        }

        public void UpdateUser(User user, System.Security.Principal.WindowsIdentity identity)
        {
            if (user == null)
            {
                throw new ArgumentNullException("user");
            }

            try
            {
                var existingUser = userReader.GetUser(user.ResourceID, identity);

                // Differences are computed case-insensitively, so "PC01" and "pc01" count as the
                // same device and produce no change.
                var toAdd = user.PrimaryDeviceNames.Except(existingUser.PrimaryDeviceNames, StringComparer.InvariantCultureIgnoreCase);
                var toDel = existingUser.PrimaryDeviceNames.Except(user.PrimaryDeviceNames, StringComparer.InvariantCultureIgnoreCase);
                // The merge starts from the stored user item, not from existingUser, so changes
                // apply to what the local store holds. Example: stored {A,B}, add {C}, delete {B}
                // gives {A,C}.
                var primaryDeviceNames = MergePrimaryDeviceChangesWithExisting(user.ResourceID, toAdd, toDel).ToArray();

                // The device-management system gets the full merged list, while the local store
                // below only gets the differences; the remote call runs first, so if it throws the
                // local relations are left untouched.
                sccmProxy.SetPrimaryDevices(new UserIdentifier(user.UniqueUserName), primaryDeviceNames);
                userDeviceRelationWriter.UpdateLocalPrimaryDeviceRelations(user.ResourceID, toAdd, toDel);
            }
            catch (Exception ex)
            {
                Log.Error("Error while setting primary devices for user.", ex);
                // Every failure, including a missing user or a null device list, is rethrown as a
                // general Exception with the cause kept as the inner exception.
                throw new Exception("Error while setting primary devices for user.", ex);
            }
        }

        /// <summary>
        /// Takes the current primary device names of the user item, adds the devices to add
        /// and removes the devices to delete.
        /// </summary>
        /// <param name="resourceID">The resource ID.</param>
        /// <param name="toAdd">The primary device names to add.</param>
        /// <param name="toDel">The primary device names to remove.</param>
        /// <returns>The merged list of primary device names.</returns>
        private IEnumerable<string> MergePrimaryDeviceChangesWithExisting(int resourceID, IEnumerable<string> toAdd, IEnumerable<string> toDel)
        {
            //Always ignore casing
            //add to current should make sure there are no duplicates
            //Remove current removes

            return (userItemReader.GetUserItem(resourceID, null).PrimaryDeviceNames
                .Union(toAdd, StringComparer.InvariantCultureIgnoreCase)
                .Except(toDel, StringComparer.InvariantCultureIgnoreCase)).Distinct(StringComparer.InvariantCultureIgnoreCase);
        }
    }
}
