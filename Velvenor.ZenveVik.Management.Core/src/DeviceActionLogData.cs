namespace Velvenor.ZenveVik.Management.Core
{
    using Velvenor.ZenveVik.Management.Common.DeviceActions;

    /// <summary>
    /// Represents the data of an ExecDeviceAction event to be logged.
    /// </summary>
    public class DeviceActionLogData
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
        /// Gets or sets a DeviceAction instance.
        /// </summary>
        /// <value>
        /// The devicecommand to be executed.
        /// </value>
        public DeviceAction DeviceAction { get; set; }

        /// <summary>
        /// Gets or sets the command expanded (with variables resolved).
        /// </summary>
        /// <value>
        /// The command expanded.
        /// </value>
        public string CommandExpanded { get; set; }
    }
}
