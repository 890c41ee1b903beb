using Newtonsoft.Json;
using Velvenor.ZenveVik.Management.Sccm;
using System;
using System.Collections.Generic;

namespace Velvenor.ZenveVik.Management.Core
{
    /// <summary>
    /// Serialized payload of an apply-config job. JsonProperty on the private setters lets
    /// Newtonsoft.Json fill them when reading.
    /// </summary>
    public class ApplyConfigDeviceJobData
    {
        public ApplyConfigDeviceJobData(string deviceName, IEnumerable<DeviceVariableItem> deviceVariableItems, IEnumerable<string> deviceVariableItemsToDelete, IEnumerable<string> collectionIDs, IEnumerable<string> primaryUsers)
        {
            DeviceName = deviceName;
            DeviceVariableItems = deviceVariableItems;
            DeviceVariableItemsToDelete = deviceVariableItemsToDelete;
            CollectionIDs = collectionIDs;
            PrimaryUsers = primaryUsers;
        }

        [JsonProperty]
        public string DeviceName { get; private set; }

        /// <summary>
        /// The constructor never sets this, so it stays null unless filled by deserialization. The
        /// job does not read it.
        /// </summary>
        [JsonProperty]
        public string MacAddress { get; private set; }

        [JsonProperty]
        public Guid? SMBiosGuid { get; private set; }

        [JsonProperty]
        public IEnumerable<DeviceVariableItem> DeviceVariableItems { get; private set; }

        [JsonProperty]
        public IEnumerable<string> DeviceVariableItemsToDelete { get; private set; }

        [JsonProperty]
        public IEnumerable<string> CollectionIDs { get; private set; }

        [JsonProperty]
        public IEnumerable<string> PrimaryUsers { get; private set; }
    }
}
