/*
 * Read-only view of one import row as the server validated it. ConvertFromServiceObject copies the
 * name, MAC address, SMBIOS GUID and error list, and maps the server's state enum to the page's
 * through EnumConverter.
 */
using System.Collections.Generic;
using Velvenor.ZenveVik.Management.Lang;
using Velvenor.ZenveVik.Management.Lang.Resources;

namespace Velvenor.ZenveVik.Management.Webpage.Models
{
    /// <summary>
    /// One device row of an import file with what the import would do with it and the row's
    /// errors.
    /// </summary>
    public class ImportDeviceItem
    {
        public ImportDeviceItem()
        {
        }

        [LocalizedDisplayName("DEVICE_NAME", NameResourceType = typeof(NameStrings))]
        public string DeviceName { get; set; }

        [LocalizedDisplayName("MAC_ADDRESS", NameResourceType = typeof(NameStrings))]
        public string MacAddress { get; set; }

        [LocalizedDisplayName("SMBIOS_GUID", NameResourceType = typeof(NameStrings))]
        public string SmBiosGuid { get; set; }

        [LocalizedDisplayName("ERROR_MESSAGES", NameResourceType = typeof(NameStrings))]
        public IEnumerable<string> ErrorMessages { get; set; }

        /// <summary>
        /// Set only by the conversion below; nothing in this class checks it against ErrorMessages.
        /// </summary>
        public ImportDeviceState ImportDeviceState { get; set; }

        public static ImportDeviceItem ConvertFromServiceObject(Common.DeviceImporting.ImportDeviceItem importDeviceItem)
        {
            // The casing differs between the two sides: the service property is SMBiosGuid and the
            // web one is SmBiosGuid. ErrorMessages is assigned as the same sequence object, with
            // no copy made here.
            return new ImportDeviceItem
            {
                DeviceName = importDeviceItem.DeviceName,
                MacAddress = importDeviceItem.MacAddress,
                SmBiosGuid = importDeviceItem.SMBiosGuid,
                ErrorMessages = importDeviceItem.ErrorMessages,
                ImportDeviceState = EnumConverter.ConvertToWebpageEnum(importDeviceItem.ImportDeviceState)
            };
        }
    }
}
