/*
 * Declares UserItem listing and lookup by resource ID; the DataRequest and the lookup's identity
 * may both be omitted as null. It also declares a count that takes no identity.
 */
using Velvenor.ZenveVik.Management.Common;
using System.Security.Principal;

namespace Velvenor.ZenveVik.Management.Core
{
  public interface IUserItemReader
  {
    ListResult<UserItem> ListUserItems(WindowsIdentity identity, DataRequest dataRequest = null);

    UserItem GetUserItem(int resourceID, WindowsIdentity identity = null);

    int GetUserItemCount();
  }
}
