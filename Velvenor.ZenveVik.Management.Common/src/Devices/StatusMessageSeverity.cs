using System.Runtime.Serialization;

namespace Velvenor.ZenveVik.Management.Common.Devices
{
    /// <summary>
    /// Severity of a status message; the values match the web console's StatusViewerMessageSeverity.
    /// </summary>
    [DataContract]
    public enum StatusMessageSeverity
    {
        [EnumMember]
        Unknown = 0,
        [EnumMember]
        All = 1,
        [EnumMember]
        Error = 2,
        [EnumMember]
        Warning = 3,
        [EnumMember]
        Information = 4
    }
}
