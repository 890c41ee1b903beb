/*
 * Forwards device-import calls to the WCF import proxy through ExecuteFunction, which maps
 * failures to EcmServerException. The Guid values returned inside the collection and handle
 * objects are what the later ImportDevices and GetImportDeviceHandle calls take.
 */
using Velvenor.ZenveVik.Management.Common.DeviceImporting;
using Velvenor.ZenveVik.Management.Wcf;
using System;
using System.Collections.Generic;
using System.IO;

namespace Velvenor.ZenveVik.Management.Client
{
    internal class DeviceImportManager : AbstractManager, IDeviceImportManager
    {
        private readonly IWcfDeviceImportManager manager;

        public DeviceImportManager(IWcfDeviceImportManager manager)
        {
            this.manager = manager;
        }

        /// <summary>
        /// The Stream comes straight from the proxy and is not read, copied or disposed here.
        /// </summary>
        public Stream PublishImportDeviceTemplate(int deviceTypeID, bool includeAvailableDevices, bool includeExistingDevices)
        {
            return ExecuteFunction(() => manager.PublishImportDeviceTemplate(deviceTypeID, includeAvailableDevices, includeExistingDevices));
        }

        public ImportDeviceCollection ReadImportDeviceFile(Stream stream)
        {
            // The caller's stream goes to the proxy unchanged. Nothing here reads it, rewinds it
            // or closes it.
            return ExecuteFunction(() => manager.ReadImportDeviceFile(stream));
        }

        public ImportDeviceHandle ImportDevices(Guid importDeviceCollectionID,
                                                IEnumerable<string> deviceNames,
                                                ImportDeviceState importDeviceState,
                                                bool stageDeviceAfterCreation)
        {
            // deviceNames is passed on as the enumerable the caller gave, without a ToList. So any
            // deferred query is enumerated wherever the proxy enumerates it.
            return ExecuteFunction(() => manager.ImportDevices(importDeviceCollectionID, deviceNames, importDeviceState, stageDeviceAfterCreation));
        }

        public ImportDeviceHandle GetImportDeviceHandle(Guid importDeviceHandleID)
        {
            return ExecuteFunction(() => manager.GetImportDeviceHandle(importDeviceHandleID));
        }
    }
}
