/*
 * User summary states; Unknown is 0 and the default, and NoDeviceAllocated is kept apart from None
 * and Error.
 */
using System.Runtime.Serialization;

namespace Velvenor.ZenveVik.Management.Common.Users
{
    [DataContract]
    public enum SummaryState
    {
        [EnumMember]
        Unknown = 0,
        [EnumMember]
        NoDeviceAllocated = 1,
        [EnumMember]
        None = 2,
        [EnumMember]
        NotCompleted = 3,
        [EnumMember]
        Completed = 4,
        [EnumMember]
        Error = 5
    }
}
