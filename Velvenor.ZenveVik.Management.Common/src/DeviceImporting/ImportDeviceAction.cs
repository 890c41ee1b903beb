using System.Runtime.Serialization;

namespace Velvenor.ZenveVik.Management.Common.DeviceImporting
{
    /// <summary>
    /// What the import did with a device; the values match the web console's ImportDeviceAction.
    /// </summary>
    [DataContract]
    public enum ImportDeviceAction
    {
        [EnumMember]
        None = 0,
        [EnumMember]
        Create = 1,
        [EnumMember]
        Update = 2,
        [EnumMember]
        Integrate = 3,
        [EnumMember]
        Failed = 4
    }
}
