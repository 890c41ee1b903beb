/*
 * Declares a UserInfo listing under a WindowsIdentity, whose DataRequest may be omitted as null,
 * and a count that takes no identity.
 */
using Velvenor.ZenveVik.Management.Common;
using Velvenor.ZenveVik.Management.Common.Users;
using System.Security.Principal;

namespace Velvenor.ZenveVik.Management.Core
{
  public interface IUserInfoReader
  {
    ListResult<UserInfo> ListUserInfos(WindowsIdentity identity, DataRequest dataRequest = null);

    int GetUserCount();
  }
}
