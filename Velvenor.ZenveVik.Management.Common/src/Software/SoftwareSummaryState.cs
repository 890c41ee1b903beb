/*
 * Summary states for software; Success is 0 and so the default value, while None, NoDevice and
 * NotApplicable are kept apart from Unknown.
 */
using System.Runtime.Serialization;

namespace Velvenor.ZenveVik.Management.Common.Software
{
    [DataContract]
    public enum SoftwareSummaryState
    {
        [EnumMember]
        Success = 0,
        [EnumMember]
        InProgress = 1,
        [EnumMember]
        Error = 2,
        [EnumMember]
        Unknown = 3,
        [EnumMember]
        None = 4,
        [EnumMember]
        NoDevice = 5,
        [EnumMember]
        NotApplicable = 6
    }
}
