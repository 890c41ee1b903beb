/*
 * Declares one update of a User, performed under the caller's WindowsIdentity.
 */
using Velvenor.ZenveVik.Management.Common.Users;
using System.Security.Principal;

namespace Velvenor.ZenveVik.Management.Core
{
  public interface IUserModifier
  {
    void UpdateUser(User user, WindowsIdentity identity);
  }
}
