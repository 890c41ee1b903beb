/*
 * Declares how SoftwareStateInfo is built from ResourceInfo and user-device relations. One
 * overload builds a single state, and the other builds a collection from a sequence of
 * ResourceInfo sharing one relation sequence.
 */
using System.Collections.Generic;

using Velvenor.ZenveVik.Management.Common;
using Velvenor.ZenveVik.Management.Common.Software;

namespace Velvenor.ZenveVik.Management.Core
{
  public interface ISoftwareStateFactory
  {
    SoftwareStateInfo CreateSoftwareState(ResourceInfo resourceInfo, IEnumerable<UserDeviceRelationInfo> userDeviceRelations);

    ICollection<SoftwareStateInfo> CreateSoftwareStates(IEnumerable<ResourceInfo> resourceInfo, IEnumerable<UserDeviceRelationInfo> userDeviceRelations);
  }
}
