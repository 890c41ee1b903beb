/*
 * Extends IRuntimeManager, inside this assembly only, with Register returning a bool and
 * Unregister.
 */
using Velvenor.ZenveVik.Management.Common.Runtime;

namespace Velvenor.ZenveVik.Management.Core
{
  internal interface IRuntimeManagerInternal : IRuntimeManager
  {
    bool Register();

    void Unregister();
  }
}
