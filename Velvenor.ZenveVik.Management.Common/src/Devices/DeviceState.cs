using System.Runtime.Serialization;

namespace Velvenor.ZenveVik.Management.Common.Devices
{
    /// <summary>
    /// State of a managed device as the device state monitor sets it, stored by its number.
    /// </summary>
    [DataContract]
    public enum DeviceState
    {
        [EnumMember]
        Unknown,
        [EnumMember]
        Compliant,
        [EnumMember]
        Uncompliant,
        [EnumMember]
        DeviceError
    }
}
