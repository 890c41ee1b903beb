/*
 * Device group contract: lists group summaries, reads one group by its ID, and adds, updates or
 * deletes a single group.
 */
using System.Collections.Generic;

using Velvenor.ZenveVik.Management.Common.Permissions;

namespace Velvenor.ZenveVik.Management.Core
{
  public interface IDeviceGroupManagerInternal
  {
    ICollection<DeviceGroupInfo> ListDeviceGroupInfos();

    DeviceGroup GetDeviceGroup(int deviceGroupID);

    int AddDeviceGroup(DeviceGroup deviceGroup);

    bool UpdateDeviceGroup(DeviceGroup deviceGroup);

    bool DeleteDeviceGroup(int deviceGroupID);
  }
}
