using System;
using System.Runtime.Serialization;

namespace Velvenor.ZenveVik.Management.Common.Staging
{
    /// <summary>
    /// Provides information about the staging state of a device.
    /// </summary>
    [DataContract]
    public class StagingStateInfo
    {
        /// <summary>
        /// Creates a new instance of <see cref="StagingStateInfo"/>.
        /// </summary>
        public StagingStateInfo()
        {
        }

        /// <summary>
        /// Gets or sets the device ID.
        /// </summary>
        [DataMember]
        public int DeviceID { get; set; }

        /// <summary>
        /// Gets or sets the staging state.
        /// </summary>
        [DataMember]
        public StagingSummaryState State { get; set; }

        /// <summary>
        /// Gets or sets the error message.
        /// </summary>
        [DataMember]
        public string ErrorMessage { get; set; }

        /// <summary>
        /// Gets or sets the error argument.
        /// </summary>
        [DataMember]
        public string ErrorArgument { get; set; }

        /// <summary>
        /// Gets or sets the time the device was ready to stage.
        /// </summary>
        [DataMember]
        public DateTime? ReadyToStageTime { get; set; }

        /// <summary>
        /// Gets or sets the task sequence start time.
        /// </summary>
        [DataMember]
        public DateTime? SequenceStartTime { get; set; }

        /// <summary>
        /// Gets or sets the time of the latest message.
        /// </summary>
        [DataMember]
        public DateTime? LatestMessageTime { get; set; }

        /// <summary>
        /// Gets or sets the task sequence name.
        /// </summary>
        [DataMember]
        public string TaskSequenceName { get; set; }

        /// <summary>
        /// Gets or sets the task sequence ID.
        /// </summary>
        [DataMember]
        public string TaskSequenceID { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the state was confirmed manually.
        /// </summary>
        [DataMember]
        public bool ConfirmedManually { get; set; }
    }
}
