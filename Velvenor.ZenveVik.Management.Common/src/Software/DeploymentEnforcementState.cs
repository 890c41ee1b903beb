using System.Runtime.Serialization;

namespace Velvenor.ZenveVik.Management.Common.Software
{
    /// <summary>
    /// Enforcement state of a deployment type on a device, in the web console's order.
    /// </summary>
    [DataContract]
    public enum DeploymentEnforcementState
    {
        [EnumMember]
        None,
        [EnumMember]
        Success,
        [EnumMember]
        InProgress,
        [EnumMember]
        RequirementsNotMet,
        [EnumMember]
        Unknown,
        [EnumMember]
        Error
    }
}
