/*
 * Declares one parameterless Read that gives callers an SccmDeviceCacheConfig.
 */
namespace Velvenor.ZenveVik.Management.Core
{
  public interface ISccmDeviceCacheConfigReader
  {
    SccmDeviceCacheConfig Read();
  }
}
