/*
 * Serializable row pairing a device type's ID and name with a count of devices.
 */
using System.Runtime.Serialization;

namespace Velvenor.ZenveVik.Management.Common.DeviceTypes
{
    [DataContract]
    public class DeviceTypeAnalysisItem
    {
        [DataMember]
        public int DeviceTypeID { get; set; }
        [DataMember]
        public string DeviceTypeName { get; set; }
        [DataMember]
        public int DeviceCount { get; set; }
    }
}
