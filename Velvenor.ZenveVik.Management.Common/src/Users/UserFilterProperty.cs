/*
 * Properties a user list can be filtered on. No values are given, so members are numbered 0 to 9
 * in declaration order and inserting one renumbers those after it.
 */
using System.Runtime.Serialization;

namespace Velvenor.ZenveVik.Management.Common.Users
{
    [DataContract]
    public enum UserFilterProperty
    {
        [EnumMember]
        SearchKey,
        [EnumMember]
        FullName,
        [EnumMember]
        UserName,
        [EnumMember]
        DomainName,
        [EnumMember]
        UniqueUserName,
        [EnumMember]
        OUPath,
        [EnumMember]
        ADGroup,
        [EnumMember]
        PrimaryDevice,
        [EnumMember]
        UserGroup,
        [EnumMember]
        ResourceID
    }
}
