/*
 * Declares one check that takes the revision number a caller expects.
 */
using Velvenor.ZenveVik.Management.Common;

namespace Velvenor.ZenveVik.Management.Core
{
  public interface IRevisionHandler
  {
    void CheckRevisionNumber(int expectedRevisionNumber);
  }
}
