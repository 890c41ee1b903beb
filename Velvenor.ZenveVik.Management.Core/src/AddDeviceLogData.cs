namespace Velvenor.ZenveVik.Management.Core
{
    using Velvenor.ZenveVik.Management.Common.Devices;

    /// <summary>
    /// Represents the data of an AddDevice event to be logged.
    /// </summary>
    public class AddDeviceLogData
    {
        /// <summary>
        /// Gets or sets a Device instance.
        /// </summary>
        /// <value>
        /// The device to be created.
        /// </value>
        public Device Device { get; set; }

        /// <summary>
        /// Gets a value indicating whether the device created will be staged by default or not.
        /// </summary>
        /// <value>
        /// <c>true</c> if the device will be staged by default when created, otherwise <c>false</c>.
        /// </value>
        public bool StageAfterCreation { get; set; }
    }
}
