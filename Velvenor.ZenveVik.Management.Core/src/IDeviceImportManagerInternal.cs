using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Principal;

using Velvenor.ZenveVik.Management.Common.DeviceImporting;
using Velvenor.ZenveVik.Management.Common.DeviceTypes;
using Velvenor.ZenveVik.Management.Common.Devices;

namespace Velvenor.ZenveVik.Management.Core
{
  /// <summary>
  /// Device import contract: a template workbook goes out, a filled one comes back and is read,
  /// and the chosen rows are imported in the background.
  /// </summary>
  public interface IDeviceImportManagerInternal : IDisposable
  {
    bool Enabled { get; set; }

    Stream PublishImportDeviceTemplate(int deviceTypeID, IEnumerable<AvailableDevice> availableDevices, IEnumerable<DeviceInfo> existingDevices, string userName);

    Guid SaveImportDeviceFile(Stream stream);

    IEnumerable<ImportDevice> ReadImportDeviceFile(Guid id, IEnumerable<DeviceTypeInfo> deviceTypeInfos, IEnumerable<AvailableDevice> availableDevices, IEnumerable<DeviceInfo> existingDeviceInfos, out DeviceType deviceType);

    ImportDeviceHandle ImportDevices(ICollection<ImportDevice> importDevices, ImportDeviceState allowedImportDeviceState, bool stageDeviceAfterCreation, WindowsIdentity identity);

    ImportDeviceHandle GetImportDeviceHandle(Guid importDeviceHandleID);
  }
}
