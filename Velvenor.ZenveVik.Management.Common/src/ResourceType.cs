using System.Runtime.Serialization;

namespace Velvenor.ZenveVik.Management.Common
{
    /// <summary>
    /// Kind of resource a ResourceInfo names. Stored as its number in SoftwareAssignmentState.ResourceType, so values must not change.
    /// </summary>
    [DataContract]
    public enum ResourceType
    {
        [EnumMember]
        Device = 0,
        [EnumMember]
        User = 1,
        [EnumMember]
        Group = 2,
        [EnumMember]
        DeviceByID = 3
    }
}
