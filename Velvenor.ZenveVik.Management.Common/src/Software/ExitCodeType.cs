/*
 * Data-contract outcomes for an exit code, numbered from 1, so the type's default value 0 names no
 * member.
 */
using System.Runtime.Serialization;

namespace Velvenor.ZenveVik.Management.Common.Software
{
    [DataContract]
    public enum ExitCodeType
    {
        [EnumMember]
        Success = 1,
        [EnumMember]
        Failure = 2,
        [EnumMember]
        FastRetry = 3,
        [EnumMember]
        HardReboot = 4,
        [EnumMember]
        SoftReboot = 5,
        [EnumMember]
        Unknown = 6
    }
}
