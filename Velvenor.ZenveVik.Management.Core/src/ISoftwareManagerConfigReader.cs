/*
 * Declares one parameterless Read that gives callers a SoftwareManagerConfig.
 */
namespace Velvenor.ZenveVik.Management.Core
{
  public interface ISoftwareManagerConfigReader
  {
    SoftwareManagerConfig Read();
  }
}
