/*
 * Compliance states for Windows updates; NonCompliant is 0, so the default value of this type
 * reads as non-compliant rather than Unknown.
 */
using System.Runtime.Serialization;

namespace Velvenor.ZenveVik.Management.Common.WindowsUpdates
{
    [DataContract]
    public enum WindowsUpdateComplianceState
    {
        [EnumMember]
        NonCompliant = 0,
        [EnumMember]
        Compliant = 1,
        [EnumMember]
        Unknown = 2,
        [EnumMember]
        None = 3,
        [EnumMember]
        NoDevice = 4,
        [EnumMember]
        NoData = 5
    }
}
