using System.Collections.Generic;

namespace Velvenor.ZenveVik.Management.Core
{
  /// <summary>
  /// Links a device to the profile IDs and device group IDs it has access through.
  /// </summary>
  public class ProfileDeviceAccessItem
  {
    /// <summary>
    /// Constructor.
    /// </summary>
    public ProfileDeviceAccessItem()
    {
    }

    public int DeviceID { get; set; }
    public List<int> ProfileIDs { get; set; }
    public List<int> DeviceGroupIDs { get; set; }
  }
}
