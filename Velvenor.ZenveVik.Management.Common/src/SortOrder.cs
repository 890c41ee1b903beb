using System.Runtime.Serialization;

namespace Velvenor.ZenveVik.Management.Common
{
    /// <summary>
    /// Sort direction of an OrderDefinition.
    /// </summary>
    [DataContract]
    public enum SortOrder
    {
        [EnumMember]
        Ascending,
        [EnumMember]
        Descending
    }
}
