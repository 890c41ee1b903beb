/*
 * Declares one parameterless Read that gives callers a WindowsUpdateManagerConfig.
 */
namespace Velvenor.ZenveVik.Management.Core
{
  public interface IWindowsUpdateManagerConfigReader
  {
    WindowsUpdateManagerConfig Read();
  }
}
