/*
 * Copies the server's available-device record into a web row; the private constructor and private
 * setters make ConvertFromServiceObject the only way to build or change one.
 */
using Velvenor.ZenveVik.Management.Lang;
using Velvenor.ZenveVik.Management.Lang.Resources;

namespace Velvenor.ZenveVik.Management.Webpage.Models
{
    /// <summary>
    /// Grid row of a device that SCCM knows and that can be taken into management.
    /// </summary>
    public class AvailableDeviceInfo
    {
        private AvailableDeviceInfo()
        {
        }

        /// <summary>
        /// Holds the server's ResourceID, hence the RESOURCE_ID label rather than a plain ID label.
        /// </summary>
        [LocalizedDisplayName("RESOURCE_ID", NameResourceType = typeof(NameStrings))]
        public int ID { get; private set; }

        [LocalizedDisplayName("NAME", NameResourceType = typeof(NameStrings))]
        public string Name { get; private set; }

        /// <summary>
        /// A null record throws a NullReferenceException when ResourceID is read.
        /// </summary>
        public static AvailableDeviceInfo ConvertFromServiceObject(Common.Devices.AvailableDeviceInfo availableDeviceInfo)
        {
            return new AvailableDeviceInfo
            {
                ID = availableDeviceInfo.ResourceID,
                Name = availableDeviceInfo.Name
            };
        }
    }
}
