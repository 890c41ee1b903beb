/*
 * Declares one factory call that combines int-keyed lists of device IDs with device infos to build
 * summary states under a WindowsIdentity.
 */
using System.Collections.Generic;
using System.Security.Principal;
using Velvenor.ZenveVik.Management.Common.Devices;

namespace Velvenor.ZenveVik.Management.Core
{
  public interface IUserSummaryStateFactory
  {
    ICollection<UserPrimaryDeviceAllocationSummaryState> CreateUserPrimaryDeviceAllocationSummaryState(WindowsIdentity identity, IDictionary<int, List<int>> userPrimaryDeviceAllocations, IEnumerable<DeviceInfo> authorizedDeviceInfos);
  }
}
