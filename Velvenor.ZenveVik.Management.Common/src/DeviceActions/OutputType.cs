using System.Runtime.Serialization;

namespace Velvenor.ZenveVik.Management.Common.DeviceActions
{
    /// <summary>
    /// Whether an output line came from standard output or standard error; the values match the web console's ProcessOutputType.
    /// </summary>
    [DataContract]
    public enum OutputType
    {
        [EnumMember]
        Output = 0,
        [EnumMember]
        Error = 1
    }
}
