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
using log4net;
using System;
using System.Reflection;

namespace Velvenor.ZenveVik.Management.Core
{
    public class DaemonNotLicensed : IDaemon, IDisposable
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public DaemonNotLicensed()
        {
        }

        /// <summary>
        /// Each read returns a new refusing instance; nothing is cached or shared.
        /// </summary>
        public IJobManager JobManager
        {
            get { return new JobManagerNotLicensed(); }
        }

        public IDeviceActionManager DeviceActionManager
        {
            get { return new DeviceActionManagerNotLicensed(); }
        }

        public IPermissionManager PermissionManager
        {
            get { return new PermissionManagerNotLicensed(); }
        }

        public IUserManager UserManager
        {
            get { return new UserManagerNotLicensed(); }
        }

        public IDeviceImportManager DeviceImportManager
        {
            get { return new DeviceImportManagerNotLicensed(); }
        }

        public IStagingManager StagingManager
        {
            get { return new StagingManagerNotLicensed(); }
        }

        public IWindowsUpdateManager WindowsUpdateManager
        {
            get { return new WindowsUpdateManagerNotLicensed(); }
        }

        public ISoftwareManager SoftwareManager
        {
            get { return new SoftwareManagerNotLicensed(); }
        }

        public IDeviceManager DeviceManager
        {
            get { return new DeviceManagerNotLicensed(); }
        }

        public IDeviceTypeManager DeviceTypeManager
        {
            get { return new DeviceTypeManagerNotLicensed(); }
        }

        /// <summary>
        /// Only logs; no resources are held.
        /// </summary>
        public void Dispose()
        {
            Stop();
        }

        public void Start()
        {
            Log.Debug("Started");
        }

        public void Stop()
        {
            Log.Debug("Stopped");
        }

        /// <summary>
        /// Callers get the LICENSE_EXPIRED exception instead of a state value.
        /// </summary>
        public ServerState GetServerState()
        {
            throw new EcmServerException("LICENSE_EXPIRED");
        }
    }
}
