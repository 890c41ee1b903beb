/*
 * Declares one parameterless Read that gives callers a StagingManagerConfig.
 */
namespace Velvenor.ZenveVik.Management.Core
{
  public interface IStagingManagerConfigReader
  {
    StagingManagerConfig Read();
  }
}
