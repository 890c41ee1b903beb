using System.Collections.Generic;

namespace Velvenor.ZenveVik.Management.Core
{
  /// <summary>
  /// Links a device type to the profile IDs and device group IDs it has access through.
  /// </summary>
  public class ProfileDeviceTypeAccessItem
  {
    /// <summary>
    /// Constructor.
    /// </summary>
    public ProfileDeviceTypeAccessItem()
    {
    }

    public int DeviceTypeID { get; set; }
    public IEnumerable<int> ProfileIDs { get; set; }
    public IEnumerable<int> DeviceGroupIDs { get; set; }
  }
}
