/*
 * Scan states for a device; Success is 0 and so the default value, and NoHistory is distinct from
 * Unknown and Error.
 */
using System.Runtime.Serialization;

namespace Velvenor.ZenveVik.Management.Common.WindowsUpdates
{
    [DataContract]
    public enum WindowsUpdateScanState
    {
        [EnumMember]
        Success = 0,
        [EnumMember]
        Error = 1,
        [EnumMember]
        Unknown = 2,
        [EnumMember]
        Idle = 3,
        [EnumMember]
        Scanning = 4,
        [EnumMember]
        NoHistory = 5
    }
}
