/*
 * Declares role management: listing returns RoleInfo items, GetRole returns a Role, and it adds
 * add, update and delete.
 */
using System.Collections.Generic;

using Velvenor.ZenveVik.Management.Common.Permissions;

namespace Velvenor.ZenveVik.Management.Core
{
  public interface IRoleManagerInternal
  {
    ICollection<RoleInfo> ListRoleInfos();

    Role GetRole(int roleID);

    int AddRole(Role role);

    bool UpdateRole(Role role);

    bool DeleteRole(int roleID);
  }
}
