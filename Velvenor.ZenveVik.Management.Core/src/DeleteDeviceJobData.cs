/*
 * Holds a device-deletion job's arguments in read-only properties that Json.NET can serialize and
 * restore.
 */
using Newtonsoft.Json;

namespace Velvenor.ZenveVik.Management.Core
    {
    public class DeleteDeviceJobData
        {        
        public DeleteDeviceJobData(string deviceName, bool deleteSccmObject)
            {
            DeviceName = deviceName;
            DeleteSccmObject = deleteSccmObject;
            }

        /// <summary>
        /// The attribute lets Json.NET fill these private setters when deserializing.
        /// </summary>
        [JsonProperty]
        public string DeviceName { get; private set; }

        [JsonProperty]
        public bool DeleteSccmObject { get; private set; }
        }
    }
