/*
 * Declares one call that lists user items and takes no filter argument.
 */
using System.Collections.Generic;

namespace Velvenor.ZenveVik.Management.Sccm
{
    public interface ISccmUserProvider
    {
        ICollection<UserItem> ListUserItems();
    }
}
