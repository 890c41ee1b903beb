/*
 * Stands in for the device import manager when the licence has lapsed. Every operation fails at
 * once with a LICENSE_EXPIRED server exception, before it reads any stream, collection ID or
 * device name it is given.
 */
using System.Collections.Generic;
using System.IO;
using Velvenor.ZenveVik.Management.Common;
using Velvenor.ZenveVik.Management.Common.DeviceImporting;
namespace Velvenor.ZenveVik.Management.Core
{
    /// <summary>
    /// Callers get the same error whichever member they call, so no import data is ever produced,
    /// stored or queued through this type.
    /// </summary>
    public class DeviceImportManagerNotLicensed : IDeviceImportManager
    {
        public Stream PublishImportDeviceTemplate(int deviceTypeID, bool includeAvailableDevices, bool includeExistingDevices)
        {
            throw new EcmServerException("LICENSE_EXPIRED");
        }

        public ImportDeviceCollection ReadImportDeviceFile(Stream stream)
        {
            throw new EcmServerException("LICENSE_EXPIRED");
        }

        public ImportDeviceHandle ImportDevices(System.Guid importDeviceCollectionID, IEnumerable<string> deviceNames, ImportDeviceState importDeviceState, bool stageDeviceAfterCreation)
        {
            throw new EcmServerException("LICENSE_EXPIRED");
        }

        public ImportDeviceHandle GetImportDeviceHandle(System.Guid importDeviceHandleID)
        {
            throw new EcmServerException("LICENSE_EXPIRED");
        }
    }
}
