using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace Velvenor.ZenveVik.Management.Common.DeviceImporting
{
    /// <summary>
    /// A running or finished import; clients poll it by its ID.
    /// </summary>
    [DataContract]
    public class ImportDeviceHandle
    {
        [DataMember]
        public Guid ID { get; set; }

        [DataMember]
        public DateTime StartTime { get; set; }

        [DataMember]
        public ICollection<ImportDeviceResult> ImportDeviceResults { get; set; }

        /// <summary>
        /// The time the last device was done, or null while any device is not done yet.
        /// </summary>
        [DataMember]
        public DateTime? CompletedTime
        {
            get
            {
                if (ImportDeviceResults == null || ImportDeviceResults.Any(x => x.ImportDeviceActionState != ImportDeviceActionState.Done || !x.CompletedTime.HasValue))
                {
                    return null;
                }

                return ImportDeviceResults.Any() ? ImportDeviceResults.Max(x => x.CompletedTime) : StartTime;
            }
            private set
            {
                // Computed from the results; the setter lets the data contract read it back.
            }
        }
    }
}
