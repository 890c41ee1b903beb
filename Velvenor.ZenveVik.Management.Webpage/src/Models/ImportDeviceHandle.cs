using System;
using System.Collections.Generic;
using System.Linq;

namespace Velvenor.ZenveVik.Management.Webpage.Models
{
    /// <summary>
    /// A running import as the progress page polls it: one result per device, and the time the
    /// last one completed once all have.
    /// </summary>
    public class ImportDeviceHandle
    {
        private ImportDeviceHandle()
        {
        }

        public Guid ID { get; private set; }

        public DateTime StartTime { get; private set; }

        public DateTime? CompletedTime { get; private set; }

        public ICollection<ImportDeviceResult> ImportDeviceResults { get; private set; }

        public static ImportDeviceHandle ConvertFromServiceObject(Common.DeviceImporting.ImportDeviceHandle importDeviceHandle)
        {
            return new ImportDeviceHandle
            {
                ID = importDeviceHandle.ID,
                StartTime = importDeviceHandle.StartTime,
                CompletedTime = importDeviceHandle.CompletedTime,
                ImportDeviceResults = importDeviceHandle.ImportDeviceResults == null
                    ? new List<ImportDeviceResult>()
                    : importDeviceHandle.ImportDeviceResults.Select(x => ImportDeviceResult.ConvertFromServiceObject(x)).ToList()
            };
        }
    }
}
