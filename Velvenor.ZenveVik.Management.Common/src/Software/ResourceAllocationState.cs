/*
 * Three allocation levels; NotAllocated is 0, so it is the default value of this type.
 */
using System.Runtime.Serialization;

namespace Velvenor.ZenveVik.Management.Common.Software
{
    [DataContract]
    public enum ResourceAllocationState
    {
        [EnumMember]
        NotAllocated = 0,
        [EnumMember]
        FullyAllocated = 1,
        [EnumMember]
        PartiallyAllocated = 2
    }
}
