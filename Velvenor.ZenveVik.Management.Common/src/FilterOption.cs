using System.Runtime.Serialization;

namespace Velvenor.ZenveVik.Management.Common
{
    /// <summary>
    /// How a filter compares the property with its value. ExpressionBuilder (Core) turns each member into the matching comparison; Any has no comparison there.
    /// </summary>
    [DataContract]
    public enum FilterOption
    {
        [EnumMember]
        Equal,
        [EnumMember]
        NotEqual,
        [EnumMember]
        GreaterThan,
        [EnumMember]
        GreaterThanOrEqual,
        [EnumMember]
        LessThan,
        [EnumMember]
        LessThanOrEqual,
        [EnumMember]
        Contains,
        [EnumMember]
        StartsWith,
        [EnumMember]
        EndsWith,
        [EnumMember]
        IsRegexMatch,
        [EnumMember]
        IsWildcardMatch,
        [EnumMember]
        ContainsPattern,
        [EnumMember]
        RegexMatchValueList,
        [EnumMember]
        Any,
        [EnumMember]
        NotContains
    }
}
