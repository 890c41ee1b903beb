/*
 * Data holder that links a user resource ID with lists of profile IDs and user group IDs. The
 * constructor sets nothing, so both lists start null.
 */
using Velvenor.ZenveVik.Management.Common;
using Velvenor.ZenveVik.Management.Common.Permissions;
using Velvenor.ZenveVik.Management.DataAccess;
using System.Collections.Generic;
using System.Data.Entity;

namespace Velvenor.ZenveVik.Management.Core
{
  public class ProfileUserAccessItem
  {
    /// <summary>
    /// Constructor.
    /// </summary>
    public ProfileUserAccessItem()
    {
    }

    public int UserResourceID { get; set; }
    public List<int> ProfileIDs { get; set; }
    public List<int> UserGroupIDs { get; set; }
  }
}
