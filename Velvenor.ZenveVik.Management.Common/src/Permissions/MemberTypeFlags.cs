using System;
using System.Runtime.Serialization;

namespace Velvenor.ZenveVik.Management.Common.Permissions
{
    /// <summary>
    /// Which collections a software collection condition takes: user collections, device collections or both. Stored in SoftwareCollectionCondition.CollectionType; the values match MemberType.
    /// </summary>
    [Flags]
    [DataContract]
    public enum MemberTypeFlags
    {
        [EnumMember]
        None = 0,
        [EnumMember]
        User = 1,
        [EnumMember]
        Device = 2
    }
}
