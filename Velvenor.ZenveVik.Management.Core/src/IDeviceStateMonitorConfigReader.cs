namespace Velvenor.ZenveVik.Management.Core
{
  public interface IDeviceStateMonitorConfigReader
  {
    /// <summary>
    /// Returns the device state monitor configuration as one object.
    /// </summary>
    DeviceStateMonitorConfig Read();
  }
}
