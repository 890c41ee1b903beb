using System.Runtime.Serialization;

namespace Velvenor.ZenveVik.Management.Common.Devices
{
    /// <summary>
    /// The state of a device, the state before it and, for a device out of line with ConfigMgr,
    /// the first difference found.
    /// </summary>
    [DataContract]
    public class DeviceStateInfo
    {
        [DataMember]
        public int ID { get; set; }

        [DataMember]
        public DeviceState LastState { get; set; }

        [DataMember]
        public DeviceState State { get; set; }

        [DataMember]
        public DeviceStateMessageType ErrorType { get; set; }

        [DataMember]
        public string ErrorArgument { get; set; }
    }
}
