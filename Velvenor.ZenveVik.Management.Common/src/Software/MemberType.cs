/*
 * Separates user members from device members; numbering starts at 1, so the default value 0 names
 * neither.
 */
using System.Runtime.Serialization;

namespace Velvenor.ZenveVik.Management.Common.Software
{
    [DataContract]
    public enum MemberType
    {
        [EnumMember]
        User = 1,
        [EnumMember]
        Device = 2
    }
}
