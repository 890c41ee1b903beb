/*
 * Declares updates of local primary relations from both sides: devices added to or removed from a
 * user, and users added to or removed from a device, each named by a string.
 */
using System.Collections.Generic;

using Velvenor.ZenveVik.Management.Common;

namespace Velvenor.ZenveVik.Management.Core
{
  public interface IUserDeviceRelationWriter
  {
    void UpdateLocalPrimaryDeviceRelations(int userResourceID, IEnumerable<string> devicesToAdd, IEnumerable<string> devicesToRemove);

    void UpdateLocalPrimaryUserRelations(int deviceID, IEnumerable<string> usersToAdd, IEnumerable<string> usersToRemove);
  }
}
