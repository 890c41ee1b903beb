using System;
using System.Collections.Generic;
using System.IO;

namespace Velvenor.ZenveVik.Management.Common.DeviceImporting
{
    public interface IDeviceImportManager
    {
        Stream PublishImportDeviceTemplate(int deviceTypeID, bool includeAvailableDevices, bool includeExistingDevices);

        ImportDeviceCollection ReadImportDeviceFile(Stream stream);

        /// <summary>
        /// Imports the named devices of a collection read before; only items whose state is in
        /// importDeviceState are imported.
        /// </summary>
        ImportDeviceHandle ImportDevices(Guid importDeviceCollectionID, IEnumerable<string> deviceNames, ImportDeviceState importDeviceState, bool stageDeviceAfterCreation);

        ImportDeviceHandle GetImportDeviceHandle(Guid importDeviceHandleID);
    }
}
