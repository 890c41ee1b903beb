/*
 * Install and Uninstall values; the numbers skip 1, so only 0 and 2 name members.
 */
using System.Runtime.Serialization;

namespace Velvenor.ZenveVik.Management.Common.Software
{
    [DataContract]
    public enum SoftwareAction
    {
        [EnumMember]
        Install = 0,
        [EnumMember]
        Uninstall = 2
    }
}
