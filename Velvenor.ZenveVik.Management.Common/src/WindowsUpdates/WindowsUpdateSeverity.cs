/*
 * Severity levels numbered so that None (0) through Critical (4) rise with severity; Unknown,
 * MoreInfo and Unspecified take 5 to 7 after them.
 */
using System.Runtime.Serialization;

namespace Velvenor.ZenveVik.Management.Common.WindowsUpdates
{
    [DataContract]
    public enum WindowsUpdateSeverity
    {
        [EnumMember]
        None = 0,
        [EnumMember]
        Low = 1,
        [EnumMember]
        Moderate = 2,
        [EnumMember]
        Important = 3,
        [EnumMember]
        Critical = 4,
        [EnumMember]
        Unknown = 5,
        [EnumMember]
        MoreInfo = 6,
        [EnumMember]
        Unspecified = 7
    }
}
