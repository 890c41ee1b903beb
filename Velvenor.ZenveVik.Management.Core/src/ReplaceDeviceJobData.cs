/*
 * Carries the inputs of a device replacement job as values set once in the constructor. Every
 * property is marked JsonProperty so Json.NET can write and read them despite their private
 * setters.
 */
namespace Velvenor.ZenveVik.Management.Core
{
    using System;
    using System.Collections.Generic;
    using Velvenor.ZenveVik.Management.Sccm;
    using Newtonsoft.Json;

    public class ReplaceDeviceJobData
    {
        /// <summary>
        /// Values are stored as given, with no checks. CollectionIDs and PrimaryUsers may be null,
        /// which makes the job skip those steps. A null SMBiosGuid is passed on to the proxy
        /// unchanged.
        /// </summary>
        public ReplaceDeviceJobData(string deviceName, string exchangeDeviceName, string macAddress, Guid? smBiosGuid, IEnumerable<DeviceVariableItem> deviceVariableItems, IEnumerable<string> collectionIDs, IEnumerable<string> primaryUsers, bool refreshAllSystemCollection)
        {
            this.DeviceName = deviceName;
            this.ExchangeDeviceName = exchangeDeviceName;
            this.MacAddress = macAddress;
            this.SMBiosGuid = smBiosGuid;
            this.DeviceVariableItems = deviceVariableItems;
            this.CollectionIDs = collectionIDs;
            this.PrimaryUsers = primaryUsers;
            this.RefreshAllSystemCollection = refreshAllSystemCollection;
        }

        [JsonProperty]
        public string DeviceName { get; private set; }

        [JsonProperty]
        public string ExchangeDeviceName { get; private set; }

        [JsonProperty]
        public string MacAddress { get; private set; }

        [JsonProperty]
        public Guid? SMBiosGuid { get; private set; }

        [JsonProperty]
        public IEnumerable<DeviceVariableItem> DeviceVariableItems { get; private set; }

        [JsonProperty]
        public IEnumerable<string> CollectionIDs { get; private set; }

        [JsonProperty]
        public IEnumerable<string> PrimaryUsers { get; private set; }

        [JsonProperty]
        public bool RefreshAllSystemCollection { get; private set; }
    }
}
