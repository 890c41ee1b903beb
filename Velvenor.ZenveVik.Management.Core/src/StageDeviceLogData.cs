using System;

namespace Velvenor.ZenveVik.Management.Core
{
    /// <summary>
    /// Identifies a device being staged together with the collection and PXE option used for
    /// logging.
    /// </summary>
    public class StageDeviceLogData
    {
        /// <summary>
        /// Device ID
        /// </summary>
        public Int32 ID { get; set; }

        /// <summary>
        /// Device Name
        /// </summary>
        public string DeviceName { get; set; }

        /// <summary>
        /// SCCM Collection ID
        /// </summary>
        public string CollectionID { get; set; }

        /// <summary>
        /// Clear PXE as part of the stage process
        /// </summary>
        public bool ClearPxe { get; set; }
    }
}
