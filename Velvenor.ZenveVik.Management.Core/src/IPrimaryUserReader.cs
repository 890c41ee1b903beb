/*
 * Declares two primary-user lookups under a caller's WindowsIdentity: one for a named device, and
 * one returning user lists keyed by an int.
 */
using System.Collections.Generic;
using System.Security.Principal;

using Velvenor.ZenveVik.Management.Common.Users;

namespace Velvenor.ZenveVik.Management.Core
{
  public interface IPrimaryUserReader
  {
    ICollection<UserInfo> ListSccmPrimaryUsers(string deviceName, WindowsIdentity identity);

    Dictionary<int, List<UserInfo>> ListSccmPrimaryUsers(WindowsIdentity identity);
  }
}
