using System;
using Velvenor.ZenveVik.Management.Common.DeviceActions;
using Velvenor.ZenveVik.Management.Common.DeviceImporting;
using Velvenor.ZenveVik.Management.Common.DeviceTypes;
using Velvenor.ZenveVik.Management.Common.Devices;
using Velvenor.ZenveVik.Management.Common.Jobs;
using Velvenor.ZenveVik.Management.Common.Licensing;
using Velvenor.ZenveVik.Management.Common.Permissions;
using Velvenor.ZenveVik.Management.Common.Runtime;
using Velvenor.ZenveVik.Management.Common.Software;
using Velvenor.ZenveVik.Management.Common.Staging;
using Velvenor.ZenveVik.Management.Common.Users;
using Velvenor.ZenveVik.Management.Common.WindowsUpdates;

namespace Velvenor.ZenveVik.Management.Common
{
    /// <summary>
    /// The ECM Management server as its clients see it: one manager per area and the server state.
    /// Implemented by the server itself and by the WCF client proxy.
    /// </summary>
    public interface IZenveVikServer : IDisposable
    {
        ILicenseManager LicenseManager { get; }

        IRuntimeManager RuntimeManager { get; }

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

        ServerState GetServerState();
    }
}
