namespace Velvenor.ZenveVik.Management.Core
{
    using System;
    using System.Collections.Generic;
    using Velvenor.ZenveVik.Management.Sccm;
    using Newtonsoft.Json;

    /// <summary>
    /// Holds data for ModifyMacGuidDeviceJob instances.
    /// </summary>
    public class ModifyMacGuidDeviceJobData
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ModifyMacGuidDeviceJobData" /> class.
        /// </summary>
        /// <param name="deviceName">Name of the device.</param>
        /// <param name="macAddress">The mac address.</param>
        /// <param name="smBiosGuid">The sm bios unique identifier.</param>
        /// <param name="deviceVariableItems">The device variable items.</param>
        /// <param name="collectionIDs">The collection i ds.</param>
        /// <param name="primaryUsers">The primary users.</param>
        /// <param name="refreshAllSystemCollection">if set to <c>true</c> the system refreshes the all system collection.</param>
        public ModifyMacGuidDeviceJobData(string deviceName, string macAddress, Guid? smBiosGuid, IEnumerable<DeviceVariableItem> deviceVariableItems, IEnumerable<string> collectionIDs, IEnumerable<string> primaryUsers, bool refreshAllSystemCollection)
        {
            // Values are stored as given, with no null checks; the job treats null CollectionIDs
            // and PrimaryUsers as "leave unchanged".
            this.DeviceName = deviceName;
            this.MacAddress = macAddress;
            this.SMBiosGuid = smBiosGuid;
            this.DeviceVariableItems = deviceVariableItems;
            // The sequences are kept by reference, so a lazy query passed in is enumerated each
            // time the job reads or serializes it.
            this.CollectionIDs = collectionIDs;
            this.PrimaryUsers = primaryUsers;
            // Properties have private setters marked with JsonProperty so that Json.NET can
            // restore them when a persisted job is loaded.
            this.RefreshAllSystemCollection = refreshAllSystemCollection;
        }

        /// <summary>
        /// Gets the name of the device.
        /// </summary>
        /// <value>
        /// The name of the device.
        /// </value>
        [JsonProperty]
        public string DeviceName { get; private set; }

        /// <summary>
        /// Gets the mac address.
        /// </summary>
        /// <value>
        /// The mac address.
        /// </value>
        [JsonProperty]
        public string MacAddress { get; private set; }

        /// <summary>
        /// Gets the sm bios unique identifier.
        /// </summary>
        /// <value>
        /// The sm bios unique identifier.
        /// </value>
        [JsonProperty]
        public Guid? SMBiosGuid { get; private set; }

        /// <summary>
        /// Gets the device variable items.
        /// </summary>
        /// <value>
        /// The device variable items.
        /// </value>
        [JsonProperty]
        public IEnumerable<DeviceVariableItem> DeviceVariableItems { get; private set; }

        /// <summary>
        /// Gets the collection ids.
        /// </summary>
        /// <value>
        /// The collection ids.
        /// </value>
        [JsonProperty]
        public IEnumerable<string> CollectionIDs { get; private set; }

        /// <summary>
        /// Gets the primary users.
        /// </summary>
        /// <value>
        /// The primary users.
        /// </value>
        [JsonProperty]
        public IEnumerable<string> PrimaryUsers { get; private set; }

        /// <summary>
        /// Gets a value indicating whether this <see cref="ModifyMacGuidDeviceJobData"/> is refreshing the AllSystemCollection.
        /// </summary>
        /// <value>
        ///   <c>true</c> if [refresh all system collection]; otherwise, <c>false</c>.
        /// </value>
        [JsonProperty]
        public bool RefreshAllSystemCollection { get; private set; }
    }
}
