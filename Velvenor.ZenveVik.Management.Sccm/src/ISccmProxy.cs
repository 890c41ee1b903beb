/*
 * Merges the Windows update, software, staging and status viewer contracts into one disposable
 * proxy and adds device, collection and primary-user operations. Devices are named by string in
 * every call here, while the user membership calls for collections take integer resource IDs.
 * Collection calls take a collection ID string, and the ID of the all-systems collection is
 * exposed as a property.
 */
using System;
using System.Collections.Generic;

namespace Velvenor.ZenveVik.Management.Sccm
{
    public interface ISccmProxy : ISccmWindowsUpdateManager, ISccmSoftwareManager, ISccmStagingManager, IStatusViewerManager, IDisposable
    {
        string GetAllSystemsCollectionID { get; }

        SccmMetaData GetMetaData();

        /// <summary>
        /// Returns an int and uses the out flag to report whether a new device record was created;
        /// smBiosGuid is nullable and may be omitted.
        /// </summary>
        int AddDevice(string deviceName, string macAddress, Guid? smBiosGuid, IEnumerable<DeviceVariableItem> deviceVariableItems, out bool sccmDeviceCreated);
        /// <summary>
        /// Takes variables to add or change and the names of variables to remove as two separate
        /// sequences.
        /// </summary>
        int UpdateDevice(string deviceName, IEnumerable<DeviceVariableItem> deviceVariableItems, IEnumerable<string> deviceVariablesToDelete);
        bool DeleteDevice(string deviceName);

        ICollection<CollectionItem> ListCollections(CollectionType collectionType);
        ICollection<CollectionMemberItem> ListCollectionMembers(CollectionType collectionType);
        bool CheckCollectionExists(string collectionID);
        /// <summary>
        /// The params array lets callers pass one device name, several, or none.
        /// </summary>
        bool AddDevicesToCollection(string collectionID, params string[] deviceNames);
        bool DeleteDevicesFromCollection(string collectionID, params string[] deviceNames);
        bool AddUsersToCollection(string collectionID, params int[] resourceIds);
        bool DeleteUsersFromCollection(string collectionID, params int[] resourceIDs);
        /// <summary>
        /// includeSubCollections is false when the caller omits it.
        /// </summary>
        bool RefreshCollection(string collectionID, bool includeSubCollections = false);
        ICollection<CollectionItem> ListDirectCollectionMembershipItems(string deviceName);
        bool CheckDeviceExistsInCollection(string deviceName, string collectionID);

        ICollection<UserInfoItem> ListPrimaryUsers(string deviceName);
        /// <summary>
        /// This overload takes no device name, unlike the one above.
        /// </summary>
        ICollection<UserInfoItem> ListPrimaryUsers();
        int AddPrimaryUsers(string deviceName, params string[] userNames);
        int DeletePrimaryUsers(string deviceName, params string[] userNames);
        /// <summary>
        /// Unlike the other primary-user calls, this one identifies the user with a UserIdentifier
        /// rather than a name string.
        /// </summary>
        void SetPrimaryDevices(UserIdentifier userIdentifier, params string[] deviceNames);
    }
}
