using System;
using System.Collections.Generic;

using Velvenor.ZenveVik.Management.Common.DeviceActions;
using Velvenor.ZenveVik.Management.DataAccess;
using DeviceAction = Velvenor.ZenveVik.Management.Common.DeviceActions.DeviceAction;
using DeviceActionResult = Velvenor.ZenveVik.Management.Common.DeviceActions.DeviceActionResult;

namespace Velvenor.ZenveVik.Management.Core
{
  /// <summary>
  /// Device action contract. Add, Update and the Delete methods stage their changes on the caller's
  /// context, so they commit with the device type change.
  /// </summary>
  public interface IDeviceActionManagerInternal : IDisposable
  {
    bool Enabled { get; set; }

    void Add(ZenveVikEntities context, DeviceAction deviceAction);

    void DeleteByDeviceType(ZenveVikEntities context, int deviceTypeID);

    void DeleteByDevice(ZenveVikEntities context, int deviceID);

    DeviceActionResult ExecDeviceAction(int deviceActionID, int deviceID, string userName);

    DeviceActionResult GetDeviceActionResult(int deviceActionResultID);

    IEnumerable<DeviceAction> CreateInitialDeviceActions();

    IEnumerable<DeviceAction> ListDeviceActions(ZenveVikEntities context, int deviceTypeID);

    void Update(ZenveVikEntities context, IEnumerable<DeviceAction> deviceActions, IEnumerable<DeviceAction> oldDeviceActions);
  }
}
