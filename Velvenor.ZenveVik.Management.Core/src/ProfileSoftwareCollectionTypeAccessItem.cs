using System.Collections.Generic;

namespace Velvenor.ZenveVik.Management.Core
{
  /// <summary>
  /// Links a software collection type to the profile IDs and software collection group IDs it has
  /// access through.
  /// </summary>
  public class ProfileSoftwareCollectionTypeAccessItem
  {
    /// <summary>
    /// Constructor.
    /// </summary>
    public ProfileSoftwareCollectionTypeAccessItem()
    {
    }

    public int SoftwareCollectionTypeID { get; set; }
    public IEnumerable<int> ProfileIDs { get; set; }
    public IEnumerable<int> SoftwareCollectionGroupIDs { get; set; }
  }
}
