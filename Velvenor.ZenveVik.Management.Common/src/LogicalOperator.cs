using System.Runtime.Serialization;

namespace Velvenor.ZenveVik.Management.Common
{
    /// <summary>
    /// How the filters of a set are combined.
    /// </summary>
    [DataContract]
    public enum LogicalOperator
    {
        [EnumMember]
        And,
        [EnumMember]
        Or
    }
}
