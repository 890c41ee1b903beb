/*
 * Hosts the management server and controls its lifetime. Start clears the shared cache, reads
 * configuration, checks the database revision, registers the runtime, reads the license, and then
 * starts a daemon followed by a license monitor. Stop tears these down again. Most manager
 * properties forward to the current daemon, which is a full Daemon when the license is valid and a
 * DaemonNotLicensed otherwise. When the monitor raises LicenseExpired, the daemon is replaced by
 * an unlicensed one while the server runs. Fields stay null outside a completed Start, and Stop
 * treats null as "not started".
 */
using Velvenor.ZenveVik.Library.Caching;
using Velvenor.ZenveVik.Management.Common;
using Velvenor.ZenveVik.Management.Common.Devices;
using Velvenor.ZenveVik.Management.Common.DeviceTypes;
using Velvenor.ZenveVik.Management.Common.DeviceActions;
using Velvenor.ZenveVik.Management.Common.DeviceImporting;
using Velvenor.ZenveVik.Management.Common.Licensing;
using Velvenor.ZenveVik.Management.Common.Permissions;
using Velvenor.ZenveVik.Management.Common.Runtime;
using Velvenor.ZenveVik.Management.Common.Jobs;
using Velvenor.ZenveVik.Management.Common.Software;
using Velvenor.ZenveVik.Management.Common.Staging;
using Velvenor.ZenveVik.Management.Common.Users;
using Velvenor.ZenveVik.Management.Common.WindowsUpdates;
using log4net;
using System;
using System.Configuration;
using System.IO;
using System.Reflection;

namespace Velvenor.ZenveVik.Management.Core
    {
    public class ZenveVikServer : IZenveVikServerInternal
        {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private const int EXPECTED_REVISION = 144;

        private RuntimeManager runtimeManager;
        private LicenseMonitor licenseMonitor;
        private IDaemon daemon;

        /// <summary>
        /// All fields start null, the state Stop treats as not started, so Stop or Dispose before
        /// Start only clears the cache.
        /// </summary>
        public ZenveVikServer()
            {
            runtimeManager = null;
            licenseMonitor = null;
            daemon = null;
            }

        public ILicenseManager LicenseManager
            {
            // Null before Start and after Stop.
            get { return licenseMonitor; }
            }

        public IRuntimeManager RuntimeManager
            {
            get { return runtimeManager; }
            }

        public IJobManager JobManager
            {
            // Each daemon-backed accessor reads the field at call time, so after a license expiry
            // it returns the unlicensed daemon's manager. It needs a completed Start, because
            // daemon is null otherwise.
            get { return daemon.JobManager; }
            }

        public IDeviceActionManager DeviceActionManager
            {
            get { return daemon.DeviceActionManager; }
            }

        public IPermissionManager PermissionManager
            {
            get { return daemon.PermissionManager; }
            }

        public IUserManager UserManager
            {
            get { return daemon.UserManager; }
            }

        public IDeviceImportManager DeviceImportManager
            {
            get { return daemon.DeviceImportManager; }
            }

        public IStagingManager StagingManager
            {
            get { return daemon.StagingManager; }
            }

        public IWindowsUpdateManager WindowsUpdateManager
            {
            get { return daemon.WindowsUpdateManager; }
            }

        public ISoftwareManager SoftwareManager
            {
            get { return daemon.SoftwareManager; }
            }

        public IDeviceManager DeviceManager
            {
            get { return daemon.DeviceManager; }
            }

        public IDeviceTypeManager DeviceTypeManager
            {
            get { return daemon.DeviceTypeManager; }
            }

        public void Dispose()
            {
            // Stop checks each field for null, so disposing an already stopped server only clears
            // the cache again.
            Stop();
            }

        public void Start()
            {
            try
                {
                Log.Debug("Start");

                // Cleared here and again in Stop, so a restart does not reuse cached entries from
                // an earlier run.
                Cache.Instance.Clear();

                var appConfig = ReadAppConfig();

                IRevisionHandler revisionHandler = new RevisionHandler(appConfig.DBConnectionString);
                // This runs before any registration, so if it throws, the runtime has not yet been
                // registered.
                revisionHandler.CheckRevisionNumber(EXPECTED_REVISION);

                runtimeManager = new RuntimeManager(appConfig.DBConnectionString);
                runtimeManager.Register();

                var licenseInfo = LicenseReader.ReadLicenseKey(appConfig.LicenseKey, appConfig.DBConnectionString);

                licenseMonitor = new LicenseMonitor(licenseInfo);
                // The handler is attached now, but the monitor is only started further down.
                licenseMonitor.LicenseExpired += OnLicenseExpired;

                daemon = CreateDaemon(appConfig, licenseInfo);
                daemon.Start();

                // The monitor starts last, once daemon is set, because OnLicenseExpired replaces
                // and disposes the current daemon.
                licenseMonitor.Start();

                Log.Debug("Started");
                }
            catch (Exception e)
                {
                Log.Error("Start failed", e);

                // Stop releases whatever was created before the failure, since fields not yet
                // assigned are still null. The original exception is then rethrown.
                Stop();
                throw;
                }
            }

        public void Stop()
            {
            Log.Debug("Stop");

            // Teardown runs monitor, then daemon, then runtime registration.
            if (licenseMonitor != null)
                {
                try
                    {
                    licenseMonitor.Dispose();
                    }
                finally
                    {
                    // The field is cleared even if disposal throws, so a second Stop will not
                    // dispose it again.
                    licenseMonitor = null;
                    }
                }

            if (daemon != null)
                {
                try
                    {
                    daemon.Dispose();
                    }
                finally
                    {
                    daemon = null;
                    }
                }

            if (runtimeManager != null)
                {
                try
                    {
                    runtimeManager.Unregister();
                    }
                finally
                    {
                    runtimeManager = null;
                    }
                }

            Cache.Instance.Clear();
            Log.Debug("Stopped");
            }

        public ServerState GetServerState()
            {
            // Forwards to the current daemon, so it is valid only while the server is started.
            return daemon.GetServerState();
            }

        private static AppConfig ReadAppConfig()
            {
            try
                {
                Log.Debug("ReadAppConfig");

                string licenseKey = ConfigurationManager.AppSettings["LicenseKey"];

                // Connection string entries are dereferenced, so a missing ZenveVikEntities or
                // CMConnectionString entry throws and is handled by the catch below.
                string dbConnectionString = ConfigurationManager.ConnectionStrings["ZenveVikEntities"].ConnectionString;

                string cmWmiHostName = ConfigurationManager.AppSettings["CMWmiHostName"];
                string cmWmiUserName = ConfigurationManager.AppSettings["CMWmiUserName"];
                string cmWmiPassword = ConfigurationManager.AppSettings["CMWmiPassword"];
                string cmConnectionString = ConfigurationManager.ConnectionStrings["CMConnectionString"].ConnectionString;

                string importManagerWorkDir = ConfigurationManager.AppSettings["ImportManagerWorkDir"];
                // A relative setting is resolved against the application base directory. For
                // example, "Work" with base C:\Svc\ becomes C:\Svc\Work, while a rooted
                // "D:\Import" is kept as is.
                importManagerWorkDir = Path.IsPathRooted(importManagerWorkDir) 
                    ? importManagerWorkDir 
                    : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, importManagerWorkDir);
                
                string scriptDir = ConfigurationManager.AppSettings["ScriptDir"];
                scriptDir = Path.IsPathRooted(scriptDir)
                    ? scriptDir
                    : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, scriptDir);

                var appConfig = new AppConfig
                    {
                    LicenseKey = licenseKey,
                    DBConnectionString = dbConnectionString,
                    CMWmiHostName = cmWmiHostName,
                    CMWmiUserName = cmWmiUserName,
                    CMWmiPassword = cmWmiPassword,
                    CMConnectionString = cmConnectionString,
                    ImportManagerWorkDir = importManagerWorkDir,
                    ScriptDir = scriptDir
                    };

                Log.Debug("ReadAppConfig done");

                return appConfig;
                }
            catch (Exception e)
                {
                Log.Error("ReadAppConfig failed", e);

                // Failures are logged and reported to the caller as null rather than thrown.
                return null;
                }
            }

        private static IDaemon CreateDaemon(AppConfig appConfig, LicenseInfo licenseInfo)
            {
            // An invalid license still yields an IDaemon, so Start completes in an unlicensed mode
            // instead of failing.
            if (!licenseInfo.IsValid)
                {
                return new DaemonNotLicensed();
                }

            return new Daemon(appConfig, licenseInfo);
            }

        private void OnLicenseExpired(object sender, EventArgs e)
            {
            Log.Debug("Handle LicenseExpired event");

            // The old daemon is kept aside so it can be disposed after the swap.
            var daemonOld = daemon;

            var daemonNew = new DaemonNotLicensed();
            // The replacement is started before it is stored in the field, so accessors only get
            // the new daemon once it is running.
            daemonNew.Start();

            daemon = daemonNew;

            // The old daemon is disposed only after the field points at its replacement.
            daemonOld.Dispose();
            }
        }
    }
