using System.Runtime.Serialization;

namespace Velvenor.ZenveVik.Management.Common.Software
{
    /// <summary>
    /// Kind of a deployment type requirement; the values match the web console's DeploymentTypeRequirementType.
    /// </summary>
    [DataContract]
    public enum DeploymentTypeRequirementType
    {
        [EnumMember]
        Unknown = 0,
        [EnumMember]
        GlobalCondition = 3,
        [EnumMember]
        Dependency = 4,
        [EnumMember]
        Supersedence = 5
    }
}
