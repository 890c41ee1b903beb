using System.Runtime.Serialization;

namespace Velvenor.ZenveVik.Management.Common.DeviceTypes
{
    /// <summary>
    /// Data type of a device variable; the values match the web console's DeviceVariableDataType.
    /// </summary>
    [DataContract]
    public enum DeviceVariableDataType
    {
        [EnumMember]
        String = 1,
        [EnumMember]
        Bool = 2,
        [EnumMember]
        Enum = 4
    }
}
