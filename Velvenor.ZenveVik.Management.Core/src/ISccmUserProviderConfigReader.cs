/*
 * Declares one parameterless Read that gives callers an SccmUserProviderConfig.
 */
namespace Velvenor.ZenveVik.Management.Core
{
  public interface ISccmUserProviderConfigReader
  {
    SccmUserProviderConfig Read();
  }
}
