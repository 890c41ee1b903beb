/*
 * Holds the device name, the collection ID and three option flags for a delete-from-collection
 * job. The constructor sets every value once, and the setters are private.
 */
using Newtonsoft.Json;

namespace Velvenor.ZenveVik.Management.Core
{
    public class DeleteDeviceFromCollectionJobData
    {
        public DeleteDeviceFromCollectionJobData(string deviceName, string collectionID, bool restageAfterCleanUp, bool clearPxe, bool removeFromUninstallCollection)
        {
            DeviceName = deviceName;
            CollectionID = collectionID;
            RestageAfterCleanUp = restageAfterCleanUp;
            ClearPxe = clearPxe;
            RemoveFromUninstallCollection = removeFromUninstallCollection;
        }

        /// <summary>
        /// [JsonProperty] on each property lets Json.NET include it, and lets Json.NET assign it
        /// through the private setter when reading JSON.
        /// </summary>
        [JsonProperty]
        public string DeviceName { get; private set; }

        [JsonProperty]
        public string CollectionID { get; private set; }

        [JsonProperty]
        public bool RestageAfterCleanUp { get; private set; }

        [JsonProperty]
        public bool ClearPxe { get; private set; }
        [JsonProperty]
        public bool RemoveFromUninstallCollection { get; private set; }
    }
}
