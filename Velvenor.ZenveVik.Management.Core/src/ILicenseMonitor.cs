using System;

using Velvenor.ZenveVik.Management.Common.Licensing;

namespace Velvenor.ZenveVik.Management.Core
{
  /// <summary>
  /// Watches the license end date and raises LicenseExpired once it has passed.
  /// </summary>
  public interface ILicenseMonitor : ILicenseManager, IDisposable
  {
    event EventHandler LicenseExpired;

    /// <summary>
    /// The license as it stands now; IsValid turns false once the license has expired.
    /// </summary>
    LicenseInfo LicenseInfo { get; }

    void Start();

    void Stop();
  }
}
