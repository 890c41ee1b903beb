using System.Runtime.Serialization;

namespace Velvenor.ZenveVik.Management.Common.DeviceActions
{
    /// <summary>
    /// Where a device action runs: on the server or on the client device.
    /// </summary>
    [DataContract]
    public enum DeviceActionContext
    {
        [EnumMember]
        Server = 1,
        [EnumMember]
        Client = 2
    }
}
