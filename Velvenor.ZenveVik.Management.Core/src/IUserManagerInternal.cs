using System.Security.Principal;

using Velvenor.ZenveVik.Management.Common;
using Velvenor.ZenveVik.Management.Common.Users;

namespace Velvenor.ZenveVik.Management.Core
{
  /// <summary>
  /// User contract; every read is limited to what the given identity may see.
  /// </summary>
  public interface IUserManagerInternal : IUserReader, IUserInfoReader
  {
    ListResult<User> ListUsers(WindowsIdentity identity, DataRequest dataRequest = null);

    User GetUser(int resourceID, WindowsIdentity identity);

    ListResult<UserInfo> ListUserInfos(WindowsIdentity identity, DataRequest dataRequest = null);

    int GetUserCount();

    void UpdateUser(User user, WindowsIdentity identity);
  }
}
