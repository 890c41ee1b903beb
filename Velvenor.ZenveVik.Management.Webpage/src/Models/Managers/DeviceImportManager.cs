/*
 * Static pass-through methods that forward device-import requests from the web layer to the
 * server's DeviceImportManager and wrap the results in view-model types via
 * ConvertFromServiceObject. They cover publishing an import template stream, reading an uploaded
 * file into an import collection, starting an import for chosen device names in a collection
 * identified by Guid, and fetching an import handle by Guid. No state is held between calls, and
 * every method needs the IZenveVikServer passed in.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Velvenor.ZenveVik.Management.Common;
using Velvenor.ZenveVik.Management.Common.DeviceImporting;
using Velvenor.ZenveVik.Management.Webpage.Models.ViewModels;

namespace Velvenor.ZenveVik.Management.Webpage.Models.Managers
{
    public class DeviceImportManager
    {
        #region Public Methods

        /// <summary>
        /// Returns the server's stream as it comes, and forwards includeAvailabelDevices and
        /// includeExistingDevices unchanged.
        /// </summary>
        public static Stream PublishImportDeviceTemplate(int deviceTypeID, bool includeAvailabelDevices, bool includeExistingDevices, IZenveVikServer zenveVikServer)
        {
            return zenveVikServer.DeviceImportManager.PublishImportDeviceTemplate(deviceTypeID, includeAvailabelDevices, includeExistingDevices);
        }

        public static ImportDeviceCollection ReadImportDeviceFile(Stream fileInputStream, IZenveVikServer zenveVikServer)
        {
            return ImportDeviceCollection.ConvertFromServiceObject(zenveVikServer.DeviceImportManager.ReadImportDeviceFile(fileInputStream));
        }

        public static ImportDeviceHandle ImportDevices(Guid importDeviceCollectionID, IEnumerable<string> deviceNames, bool importNewDevices, bool importAvailableDevices, bool importExistingDevices, bool stageAfterCreation, IZenveVikServer zenveVikServer)
        {
            // Each true flag ORs one state into the mask. For example, importNewDevices and
            // importExistingDevices give New | Equal, and all three false sends None to the
            // server.
            var importState = Common.DeviceImporting.ImportDeviceState.None;
            if (importNewDevices)
            {
                importState |= Common.DeviceImporting.ImportDeviceState.New;
            }
            if (importAvailableDevices)
            {
                importState |= Common.DeviceImporting.ImportDeviceState.AvailableInSccm;
            }
            if (importExistingDevices)
            {
                importState |= Common.DeviceImporting.ImportDeviceState.Equal;
            }

            return ImportDeviceHandle.ConvertFromServiceObject(zenveVikServer.DeviceImportManager.ImportDevices(importDeviceCollectionID, deviceNames, importState, stageAfterCreation));
        }

        public static ImportDeviceHandle GetImportDeviceHandle(Guid handleID, IZenveVikServer zenveVikServer)
        {
            return ImportDeviceHandle.ConvertFromServiceObject(zenveVikServer.DeviceImportManager.GetImportDeviceHandle(handleID));
        }

        #endregion
    }


}
