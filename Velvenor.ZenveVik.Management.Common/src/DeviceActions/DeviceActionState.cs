using System.Runtime.Serialization;

namespace Velvenor.ZenveVik.Management.Common.DeviceActions
{
    /// <summary>
    /// State of a device action run, stored by its number; the values match the web console's DeviceActionState.
    /// </summary>
    [DataContract]
    public enum DeviceActionState
    {
        [EnumMember]
        None = 0,
        [EnumMember]
        Running = 1,
        [EnumMember]
        Success = 2,
        [EnumMember]
        Failed = 3
    }
}
