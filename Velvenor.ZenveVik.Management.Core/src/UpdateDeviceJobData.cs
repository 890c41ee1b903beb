/*
 * Holds the parameters of an UpdateDevice job: the target device, variables to set and delete, and
 * the desired primary users. The JsonProperty attribute on each property lets Newtonsoft.Json
 * serialise it and populate its private setter.
 */
using Velvenor.ZenveVik.Management.Sccm;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Velvenor.ZenveVik.Management.Core
{
    public class UpdateDeviceJobData
    {
        public UpdateDeviceJobData(string deviceName, IEnumerable<DeviceVariableItem> deviceVariableItems, IEnumerable<string> deviceVariablesToDelete, IEnumerable<string> primaryUsers, bool handlePrimaryUsers)
        {
            this.DeviceName = deviceName;
            this.DeviceVariableItems = deviceVariableItems;
            this.DeviceVariablesToDelete = deviceVariablesToDelete;
            this.PrimaryUsers = primaryUsers;
            this.HandlePrimaryUsers = handlePrimaryUsers;
        }

        [JsonProperty]
        public string DeviceName { get; private set; }
        [JsonProperty]
        public IEnumerable<DeviceVariableItem> DeviceVariableItems { get; private set; }
        [JsonProperty]
        public IEnumerable<string> DeviceVariablesToDelete { get; private set; }
        /// <summary>
        /// The full desired set of primary users, applied only when HandlePrimaryUsers is true; a
        /// null value leaves the device's primary users unchanged.
        /// </summary>
        [JsonProperty]
        public IEnumerable<string> PrimaryUsers { get; private set; }
        [JsonProperty]
        public bool HandlePrimaryUsers { get; private set; }
    }
}
