/*
 * Declares one lookup of permission profile assignments by user name, AD group SIDs and permission
 * type.
 */
using System.Collections.Generic;

using Velvenor.ZenveVik.Management.Common.Permissions;

namespace Velvenor.ZenveVik.Management.Core
{
  public interface IPermissionProfileAssignmentReader
  {
    ICollection<PermissionProfileAssignment> ListPermissionProfileAssignments(string userName, IEnumerable<string> adGroupSIDs, PermissionType permissionType);
  }
}
