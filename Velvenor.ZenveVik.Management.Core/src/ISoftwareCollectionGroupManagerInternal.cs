/*
 * Declares software collection group management. It lists SoftwareCollectionGroupInfo items, gets
 * one SoftwareCollectionGroup by int ID, and adds, updates and deletes groups, where add returns
 * an int and update and delete return a bool.
 */
using System.Collections.Generic;

using Velvenor.ZenveVik.Management.Common.Permissions;

namespace Velvenor.ZenveVik.Management.Core
{
  public interface ISoftwareCollectionGroupManagerInternal
  {
    ICollection<SoftwareCollectionGroupInfo> ListSoftwareCollectionGroupInfos();

    SoftwareCollectionGroup GetSoftwareCollectionGroup(int softwareCollectionGroupID);

    int AddSoftwareCollectionGroup(SoftwareCollectionGroup softwareCollectionGroup);

    bool UpdateSoftwareCollectionGroup(SoftwareCollectionGroup softwareCollectionGroup);

    bool DeleteSoftwareCollectionGroup(int softwareCollectionGroupID);
  }
}
