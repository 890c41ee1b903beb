/*
 * Two assignment states; Pending is 0 and is therefore the default value.
 */
using System.Runtime.Serialization;

namespace Velvenor.ZenveVik.Management.Common.Software
{
    [DataContract]
    public enum SoftwareAssignmentStateEnum
    {
        [EnumMember]
        Pending = 0,
        [EnumMember]
        Error = 1
    }
}
