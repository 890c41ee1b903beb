/*
 * Declares one query that takes software collection type access items, a MemberType and resource
 * infos, and returns SoftwareCollectionInfo items. ISoftwareManagerInternal repeats this exact
 * signature.
 */
using System.Collections.Generic;

using Velvenor.ZenveVik.Management.Common;
using Velvenor.ZenveVik.Management.Common.Permissions;
using Velvenor.ZenveVik.Management.Common.Software;

namespace Velvenor.ZenveVik.Management.Core
{
  public interface ISoftwareCollectionInfoReader
  {
    ICollection<SoftwareCollectionInfo> ListSoftwareCollectionInfos(IEnumerable<ProfileSoftwareCollectionTypeAccessItem> accessItems, MemberType memberType, IEnumerable<ResourceInfo> resourceInfos);
  }
}
