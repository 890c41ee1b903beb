using System;

namespace Velvenor.ZenveVik.Management.Webpage.Models.ViewModels
{
    /// <summary>
    /// Name, MAC address and SMBIOS GUID typed in for a new device, with which of them may be
    /// edited and the name pattern of its device type.
    /// </summary>
    public class DeviceIdentifiersViewModel
    {
        public string Name { get; set; }

        public string MacAddress { get; set; }

        public Guid? SmBiosGuid { get; set; }

        public string DeviceNameValidationPattern { get; set; }

        public bool IsNameEditable { get; set; }

        public bool IsMacAddressEditable { get; set; }

        public bool IsSmBiosGuidEditable { get; set; }

        /// <summary>
        /// The MAC address is sent in upper case, as a created device's is.
        /// </summary>
        public Common.Devices.DeviceIdentifier ToServiceObject()
        {
            return new Common.Devices.DeviceIdentifier
            {
                Name = this.Name,
                MacAddress = this.MacAddress != null ? this.MacAddress.ToUpper() : null,
                SMBiosGuid = this.SmBiosGuid
            };
        }
    }
}
