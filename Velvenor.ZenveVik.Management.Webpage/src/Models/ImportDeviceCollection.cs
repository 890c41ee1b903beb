using System;
using System.Collections.Generic;
using System.Linq;

namespace Velvenor.ZenveVik.Management.Webpage.Models
{
    /// <summary>
    /// A read import file: its ID on the server, the device type and one item per device row. The
    /// validation page posts the ID and the device names back to start the import.
    /// </summary>
    public class ImportDeviceCollection
    {
        public ImportDeviceCollection()
        {
            ImportDeviceItems = new List<ImportDeviceItem>();
        }

        public Guid ID { get; set; }

        public int DeviceTypeID { get; set; }

        public string DeviceTypeName { get; set; }

        public List<ImportDeviceItem> ImportDeviceItems { get; set; }

        public static ImportDeviceCollection ConvertFromServiceObject(Common.DeviceImporting.ImportDeviceCollection importDeviceCollection)
        {
            return new ImportDeviceCollection
            {
                ID = importDeviceCollection.ID,
                DeviceTypeID = importDeviceCollection.DeviceTypeID,
                DeviceTypeName = importDeviceCollection.DeviceTypeName,
                ImportDeviceItems = importDeviceCollection.ImportDeviceItems == null
                    ? new List<ImportDeviceItem>()
                    : importDeviceCollection.ImportDeviceItems.Select(x => ImportDeviceItem.ConvertFromServiceObject(x)).ToList()
            };
        }
    }
}
