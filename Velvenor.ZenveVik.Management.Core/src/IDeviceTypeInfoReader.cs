using System.Collections.Generic;
using System.Security.Principal;

using Velvenor.ZenveVik.Management.Common.DeviceTypes;

namespace Velvenor.ZenveVik.Management.Core
{
  public interface IDeviceTypeInfoReader
  {
    /// <summary>
    /// True when the license limits the number of device types.
    /// </summary>
    bool IsNumberOfDeviceTypesRestricted { get; }

    ICollection<DeviceTypeInfo> ListDeviceTypeInfos(WindowsIdentity identity);
  }
}
