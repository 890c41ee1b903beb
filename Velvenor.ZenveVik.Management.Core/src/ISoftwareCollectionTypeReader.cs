/*
 * Declares one query that takes software collection type access items and a MemberType and returns
 * SoftwareCollectionType items. ISoftwareManagerInternal inherits this query.
 */
using System.Collections.Generic;

using Velvenor.ZenveVik.Management.Common.Permissions;
using Velvenor.ZenveVik.Management.Common.Software;

namespace Velvenor.ZenveVik.Management.Core
{
  public interface ISoftwareCollectionTypeReader
  {
    ICollection<SoftwareCollectionType> ListSoftwareCollectionTypes(IEnumerable<ProfileSoftwareCollectionTypeAccessItem> accessItems, MemberType memberType);
  }
}
