using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Velvenor.ZenveVik.Management.Common.DeviceImporting
{
    /// <summary>
    /// One device row of an import file as read, with its state and the problems found in it.
    /// </summary>
    [DataContract]
    public class ImportDeviceItem
    {
        [DataMember]
        public string DeviceName { get; set; }

        [DataMember]
        public string MacAddress { get; set; }

        [DataMember]
        public string SMBiosGuid { get; set; }

        [DataMember]
        public IEnumerable<string> ErrorMessages { get; set; }

        [DataMember]
        public ImportDeviceState ImportDeviceState { get; set; }
    }
}
