/*
 * Declares one parameterless Read that gives callers an SccmProxyConfig from the Sccm namespace.
 */
using Velvenor.ZenveVik.Management.Sccm;

namespace Velvenor.ZenveVik.Management.Core
{
  public interface ISccmProxyConfigReader
  {
    SccmProxyConfig Read();
  }
}
