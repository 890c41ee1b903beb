using Newtonsoft.Json;
using Velvenor.ZenveVik.Management.Sccm;
using System;
using System.Collections.Generic;

namespace Velvenor.ZenveVik.Management.Core
{
    /// <summary>
    /// Serialized payload of an add-device job. The Handle flags decide whether a null or empty
    /// list is applied at all.
    /// </summary>
    public class AddDeviceJobData
    {
        public AddDeviceJobData(string deviceName, string macAddress, Guid? smBiosGuid, IEnumerable<DeviceVariableItem> deviceVariableItems, IEnumerable<string> collectionIDs, bool handleCollectionIDs, IEnumerable<string> primaryUsers, bool handlePrimaryUsers, bool refreshAllSystemCollection)
        {
            DeviceName = deviceName;
            MacAddress = macAddress;
            SMBiosGuid = smBiosGuid;
            DeviceVariableItems = deviceVariableItems;
            CollectionIDs = collectionIDs;
            HandleCollectionIDs = handleCollectionIDs;
            PrimaryUsers = primaryUsers;
            HandlePrimaryUsers = handlePrimaryUsers;
            RefreshAllSystemCollection = refreshAllSystemCollection;
        }

        [JsonProperty]
        public string DeviceName { get; private set; }

        [JsonProperty]
        public string MacAddress { get; private set; }

        [JsonProperty]
        public Guid? SMBiosGuid { get; private set; }

        [JsonProperty]
        public IEnumerable<DeviceVariableItem> DeviceVariableItems { get; private set; }

        [JsonProperty]
        public IEnumerable<string> CollectionIDs { get; private set; }

        /// <summary>
        /// When false, CollectionIDs is ignored even if set.
        /// </summary>
        [JsonProperty]
        public bool HandleCollectionIDs { get; private set; }

        [JsonProperty]
        public IEnumerable<string> PrimaryUsers { get; private set; }

        /// <summary>
        /// When false, PrimaryUsers is ignored; when true, the list replaces the device's current
        /// primary users.
        /// </summary>
        [JsonProperty]
        public bool HandlePrimaryUsers { get; private set; }

        /// <summary>
        /// Requests an AllSystems collection refresh, but only after a new device was created.
        /// </summary>
        [JsonProperty]
        public bool RefreshAllSystemCollection { get; private set; }
    }
}
