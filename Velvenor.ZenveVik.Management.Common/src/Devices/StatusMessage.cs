/*
 * A serializable record of one status message: every property is a DataMember, so each one travels
 * to the client, which reads the kind and severity through the two enums.
 */
using System;
using System.Runtime.Serialization;

namespace Velvenor.ZenveVik.Management.Common.Devices
{
    /// <summary>
    /// A ConfigMgr status message about a device, as shown in the status viewer.
    /// </summary>
    [DataContract]
    public class StatusMessage
    {
        [DataMember]
        public long RecordID { get; set; }

        [DataMember]
        public string Component { get; set; }

        [DataMember]
        public int MessageID { get; set; }

        [DataMember]
        public string Description { get; set; }

        [DataMember]
        public StatusMessageType MessageType { get; set; }

        [DataMember]
        public StatusMessageSeverity Severity { get; set; }

        [DataMember]
        public string SiteCode { get; set; }

        [DataMember]
        public string DeviceName { get; set; }

        /// <summary>
        /// The property is named after its own type, yet C# still reads DateTime in this
        /// declaration as System.DateTime.
        /// </summary>
        [DataMember]
        public DateTime DateTime { get; set; }
    }
}
