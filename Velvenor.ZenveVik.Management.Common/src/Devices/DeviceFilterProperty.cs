using System.Runtime.Serialization;

namespace Velvenor.ZenveVik.Management.Common.Devices
{
    /// <summary>
    /// Properties a device search can filter on. The names are the properties of the server's device index, so members must be named like them.
    /// </summary>
    [DataContract]
    public enum DeviceFilterProperty
    {
        [EnumMember]
        SearchKey,
        [EnumMember]
        ID,
        [EnumMember]
        Name,
        [EnumMember]
        DeviceTypeID,
        [EnumMember]
        DeviceType,
        [EnumMember]
        MacAddress,
        [EnumMember]
        SMBiosGuid,
        [EnumMember]
        CreationTime,
        [EnumMember]
        DeviceVariable,
        [EnumMember]
        DeviceGroup,
        [EnumMember]
        PrimaryUser
    }
}
