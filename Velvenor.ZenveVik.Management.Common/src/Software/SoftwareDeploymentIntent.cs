/*
 * Required or Available deployment intent, starting at 1, so the default value 0 names no member.
 */
using System.Runtime.Serialization;

namespace Velvenor.ZenveVik.Management.Common.Software
{
    [DataContract]
    public enum SoftwareDeploymentIntent
    {
        [EnumMember]
        Required = 1,
        [EnumMember]
        Available = 2
    }
}
