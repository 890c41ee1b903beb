using System.Runtime.Serialization;

namespace Velvenor.ZenveVik.Management.Common.Devices
{
    /// <summary>
    /// One device variable of a device found in ConfigMgr: name and value.
    /// </summary>
    [DataContract]
    public class DeviceVariableItem
    {
        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string Value { get; set; }
    }
}
