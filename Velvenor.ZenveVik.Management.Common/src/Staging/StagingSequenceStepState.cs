/*
 * Outcome of one staging step; Unknown is 0 and thus the default, and Skipped is separate from
 * Success.
 */
using System.Runtime.Serialization;

namespace Velvenor.ZenveVik.Management.Common.Staging
{
    [DataContract]
    public enum StagingSequenceStepState
    {
        [EnumMember]
        Unknown = 0,
        [EnumMember]
        Success = 1,
        [EnumMember]
        Warning = 2,
        [EnumMember]
        Error = 3,
        [EnumMember]
        Skipped = 4
    }
}
