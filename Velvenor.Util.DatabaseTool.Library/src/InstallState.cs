/*
 * Install status of one revision; Version derives its overall state from these values.
 */
namespace Velvenor.Util.DatabaseTool.Library
{
  public enum InstallState
  {
    Installed, 
    PartiallyInstalled,
    NotInstalled,
  }
}
