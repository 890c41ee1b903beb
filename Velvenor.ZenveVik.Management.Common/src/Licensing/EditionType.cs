using System.Runtime.Serialization;

namespace Velvenor.ZenveVik.Management.Common.Licensing
{
    /// <summary>
    /// Product editions in ascending order: callers compare them with &gt; and &gt;=, so new members go where their rank is.
    /// </summary>
    [DataContract]
    public enum EditionType
    {
        [EnumMember]
        Free,
        [EnumMember]
        Standard,
        [EnumMember]
        Professional,
        [EnumMember]
        Enterprise,
        [EnumMember]
        MSPStandard,
        [EnumMember]
        MSPEnterprise,
        [EnumMember]
        MSPDeveloper
    }
}
