using System.Collections.Generic;
using System.Security.Principal;

using Velvenor.ZenveVik.Management.Common;
using Velvenor.ZenveVik.Management.Common.Devices;

namespace Velvenor.ZenveVik.Management.Core
{
  public interface IDeviceInfoReader
  {
    /// <summary>
    /// Only the devices the identity may see, paged and filtered by the request.
    /// </summary>
    ListResult<DeviceInfo> ListDeviceInfos(WindowsIdentity identity, DataRequest dataRequest);

    /// <summary>
    /// Every device, without permission filtering.
    /// </summary>
    ICollection<DeviceInfo> ListDeviceInfos();
  }
}
