/*
 * A mutable value type holding a device's name, MAC address, SMBIOS GUID and variable items. A
 * default instance has all four set to null.
 */
using Velvenor.ZenveVik.Management.Common.Devices;
using System.Collections.Generic;

namespace Velvenor.ZenveVik.Management.Core
{
    public struct DeviceItem
    {
        public string DeviceName { get; set; }
        public string MacAddress { get; set; }
        public string SMBiosGuid { get; set; }
        public IEnumerable<DeviceVariableItem> DeviceVariableItems { get; set; }
    }
}
