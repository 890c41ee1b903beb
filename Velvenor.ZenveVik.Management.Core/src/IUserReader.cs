/*
 * Declares listing Users with an optional DataRequest and getting one User by resource ID, both
 * under a WindowsIdentity.
 */
using Velvenor.ZenveVik.Management.Common;
using Velvenor.ZenveVik.Management.Common.Users;
using System.Security.Principal;

namespace Velvenor.ZenveVik.Management.Core
{
  public interface IUserReader
  {
    ListResult<User> ListUsers(WindowsIdentity identity, DataRequest dataRequest = null);

    User GetUser(int resourceID, WindowsIdentity identity);
  }
}
