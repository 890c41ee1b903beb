namespace Velvenor.ZenveVik.Management.Core
{
    using Velvenor.ZenveVik.Management.Common.Devices;

    /// <summary>
    /// Represents the data of an DeleteDevice event to be logged.
    /// </summary>
    public class DeleteDeviceLogData
    {
        /// <summary>
        /// Gets or sets a Device instance.
        /// </summary>
        /// <value>
        /// The device to be deleted.
        /// </value>
        public Device Device { get; set; }

        /// <summary>
        /// Gets a value indicating whether the sccm object has to be deleted.
        /// </summary>
        /// <value>
        /// <c>true</c> if the sccm object has to be deleted, otherwise <c>false</c>.
        /// </value>
        public bool DeleteSccmObject { get; set; }
    }
}
