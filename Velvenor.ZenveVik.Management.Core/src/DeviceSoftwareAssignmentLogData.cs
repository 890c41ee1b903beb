namespace Velvenor.ZenveVik.Management.Core
{
    using System.Collections.Generic;
    using Velvenor.ZenveVik.Management.Common.Devices;

    /// <summary>
    /// Represents the data of an ConfirmStagingState event to be logged.
    /// </summary>
    public class DeviceSoftwareAssignmentLogData
    {
        /// <summary>
        /// Gets or sets the ID.
        /// </summary>
        public int ID { get; set; }

        /// <summary>
        /// Gets or sets the Device name.
        /// </summary>
        /// <value>
        /// The Device name.
        /// </value>
        public string DeviceName { get; set; }

        /// <summary>
        /// Gets or sets the Software State items.
        /// </summary>
        /// <value>
        /// The Software State items.
        /// </value>
        public IEnumerable<SoftwareAssignmentLogData> SoftwareAssignments { get; set; }
    }
}
