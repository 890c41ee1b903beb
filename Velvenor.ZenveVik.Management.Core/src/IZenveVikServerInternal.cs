using Velvenor.ZenveVik.Management.Common;

namespace Velvenor.ZenveVik.Management.Core
{
  /// <summary>
  /// The server as its host sees it: the public server contract plus Start and Stop.
  /// </summary>
  public interface IZenveVikServerInternal : IZenveVikServer
  {
    void Start();

    void Stop();
  }
}
