using System;

using Velvenor.ZenveVik.Management.Common;
using Velvenor.ZenveVik.Management.Common.DeviceActions;
using Velvenor.ZenveVik.Management.Common.DeviceImporting;
using Velvenor.ZenveVik.Management.Common.DeviceTypes;
using Velvenor.ZenveVik.Management.Common.Devices;
using Velvenor.ZenveVik.Management.Common.Jobs;
using Velvenor.ZenveVik.Management.Common.Permissions;
using Velvenor.ZenveVik.Management.Common.Software;
using Velvenor.ZenveVik.Management.Common.Staging;
using Velvenor.ZenveVik.Management.Common.Users;
using Velvenor.ZenveVik.Management.Common.WindowsUpdates;

namespace Velvenor.ZenveVik.Management.Core
{
  /// <summary>
  /// The managers of one server run. The licensed daemon builds its subsystems in Start; the
  /// unlicensed one hands out managers that refuse every call.
  /// </summary>
  public interface IDaemon : IDisposable
  {
    IJobManager JobManager { get; }

    IDeviceActionManager DeviceActionManager { get; }

    IPermissionManager PermissionManager { get; }

    IUserManager UserManager { get; }

    IDeviceImportManager DeviceImportManager { get; }

    IStagingManager StagingManager { get; }

    IWindowsUpdateManager WindowsUpdateManager { get; }

    ISoftwareManager SoftwareManager { get; }

    IDeviceManager DeviceManager { get; }

    IDeviceTypeManager DeviceTypeManager { get; }

    void Start();

    void Stop();

    ServerState GetServerState();
  }
}
