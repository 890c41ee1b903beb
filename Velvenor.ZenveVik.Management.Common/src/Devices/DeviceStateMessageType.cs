using System.Runtime.Serialization;

namespace Velvenor.ZenveVik.Management.Common.Devices
{
    /// <summary>
    /// Why a device is out of line with ConfigMgr. The values match the web console's DeviceStateMessageType; -1 stands for no message.
    /// </summary>
    [DataContract]
    public enum DeviceStateMessageType
    {
        [EnumMember]
        UnexpectedSmBiosGuid = 3,
        [EnumMember]
        DeviceVariableMissingInSccm = 4,
        [EnumMember]
        UnexpectedDeviceVariable = 5
    }
}
