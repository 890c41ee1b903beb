using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Velvenor.ZenveVik.Management.Common.DeviceActions
{
    /// <summary>
    /// One run of a device action on a device: who ran what, how it ended and what it wrote.
    /// </summary>
    [DataContract]
    public class DeviceActionResult
    {
        [DataMember]
        public int ID { get; set; }

        [DataMember]
        public int DeviceActionID { get; set; }

        [DataMember]
        public int DeviceID { get; set; }

        [DataMember]
        public string UserName { get; set; }

        [DataMember]
        public string Command { get; set; }

        [DataMember]
        public TimeSpan Timeout { get; set; }

        [DataMember]
        public DeviceActionState State { get; set; }

        [DataMember]
        public string ErrorMessage { get; set; }

        [DataMember]
        public DateTime? StartTime { get; set; }

        [DataMember]
        public DateTime? ExitTime { get; set; }

        [DataMember]
        public int? ExitCode { get; set; }

        /// <summary>
        /// Null when the action wrote nothing.
        /// </summary>
        [DataMember]
        public List<OutputItem> OutputItems { get; set; }
    }
}
