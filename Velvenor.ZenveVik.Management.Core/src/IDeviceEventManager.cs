using System.Collections.Generic;

using Velvenor.ZenveVik.Management.DataAccess;
using DeviceEvent = Velvenor.ZenveVik.Management.Common.DeviceTypes.DeviceEvent;

namespace Velvenor.ZenveVik.Management.Core
{
  /// <summary>
  /// Device event contract. Changes are staged on the caller's context and saved by the caller.
  /// </summary>
  public interface IDeviceEventManager
  {
    ICollection<DeviceEvent> ListDeviceEvents(int deviceTypeID, ZenveVikEntities context);

    void Update(IEnumerable<DeviceEvent> deviceEvents, IEnumerable<DeviceEvent> oldDeviceEvents, ZenveVikEntities context);

    void DeleteByDeviceType(int deviceTypeID, ZenveVikEntities context);
  }
}
