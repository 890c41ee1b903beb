/*
 * Carries one device's import outcome; ImportDeviceHandle reads the action state and completion
 * time of every result to decide when the import is complete.
 */
using System;
using System.Runtime.Serialization;

namespace Velvenor.ZenveVik.Management.Common.DeviceImporting
{
    /// <summary>
    /// The outcome of importing one device.
    /// </summary>
    [DataContract]
    public class ImportDeviceResult
    {
        [DataMember]
        public int DeviceID { get; set; }

        [DataMember]
        public string DeviceName { get; set; }

        [DataMember]
        public ImportDeviceAction ImportDeviceAction { get; set; }

        [DataMember]
        public ImportDeviceActionState ImportDeviceActionState { get; set; }

        [DataMember]
        public string Message { get; set; }

        /// <summary>
        /// ImportDeviceHandle.CompletedTime stays null while this is null, even when the state is
        /// Done.
        /// </summary>
        [DataMember]
        public DateTime? CompletedTime { get; set; }
    }
}
