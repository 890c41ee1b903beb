using System.Runtime.Serialization;

namespace Velvenor.ZenveVik.Management.Common.Devices
{
    /// <summary>
    /// Kind of a status message; the values match the web console's StatusViewerMessageType.
    /// </summary>
    [DataContract]
    public enum StatusMessageType
    {
        [EnumMember]
        Unknown = 0,
        [EnumMember]
        Milestone = 1,
        [EnumMember]
        Audit = 2
    }
}
