/*
 * Builds the server's subsystems from settings stored in the database, wires them together, and
 * hands callers wrapper objects over those subsystems. Start reads every config section first,
 * then creates each component. The license edition decides whether the full or the Free
 * implementations are used. It then connects the job events, restores the job queue, reads SCCM
 * metadata and finally enables everything. Stop undoes this in two passes: it disables the
 * components in roughly reverse order, then disposes them and clears the fields. The wrapper
 * properties and GetServerState read the same private fields, so they only see live components
 * between a successful Start and the next Stop.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity.Core.EntityClient;
using System.Linq;
using System.Reflection;
using System.Runtime.Caching;
using System.ServiceModel;
using System.Threading;
using Velvenor.ZenveVik.Management.Common.DeviceActions;
using Velvenor.ZenveVik.Management.Common.DeviceImporting;
using Velvenor.ZenveVik.Management.Common.DeviceTypes;
using Velvenor.ZenveVik.Management.Common.Devices;
using Velvenor.ZenveVik.Management.Common.Jobs;
using Velvenor.ZenveVik.Management.Common.Licensing;
using Velvenor.ZenveVik.Management.Common.Permissions;
using Velvenor.ZenveVik.Management.Common.Software;
using Velvenor.ZenveVik.Management.Common.Staging;
using Velvenor.ZenveVik.Management.Common.Users;
using Velvenor.ZenveVik.Management.Common.WindowsUpdates;
using Velvenor.ZenveVik.Management.Sccm;
using IUserManagerInternal = Velvenor.ZenveVik.Management.Core.IUserManagerInternal;
using IPermissionManagerInternal = Velvenor.ZenveVik.Management.Core.IPermissionManagerInternal;
using ILoggerInternal = Velvenor.ZenveVik.Management.Core.ILoggerInternal;
using ISoftwareManagerInternal = Velvenor.ZenveVik.Management.Core.ISoftwareManagerInternal;
using IStagingManagerInternal = Velvenor.ZenveVik.Management.Core.IStagingManagerInternal;
using IUserManager = Velvenor.ZenveVik.Management.Common.Users.IUserManager;
using IWindowsUpdateManagerInternal = Velvenor.ZenveVik.Management.Core.IWindowsUpdateManagerInternal;
using JobManagerWrapper = Velvenor.ZenveVik.Management.Core.JobManagerWrapper;
using PermissionManager = Velvenor.ZenveVik.Management.Core.PermissionManager;
using SccmDeviceCacheConfig = Velvenor.ZenveVik.Management.Core.SccmDeviceCacheConfig;
using SccmDeviceCacheConfigReader = Velvenor.ZenveVik.Management.Core.SccmDeviceCacheConfigReader;
using SccmDeviceProviderFactory = Velvenor.ZenveVik.Management.Sccm.SccmDeviceProviderFactory;
using SccmProxyConfigReader = Velvenor.ZenveVik.Management.Core.SccmProxyConfigReader;
using SccmProxyFactory = Velvenor.ZenveVik.Management.Sccm.SccmProxyFactory;
using SccmUserProviderFactory = Velvenor.ZenveVik.Management.Sccm.SccmUserProviderFactory;
using SccmUserProviderConfig = Velvenor.ZenveVik.Management.Core.SccmUserProviderConfig;
using SccmUserProviderConfigReader = Velvenor.ZenveVik.Management.Core.SccmUserProviderConfigReader;
using SoftwareManager = Velvenor.ZenveVik.Management.Core.SoftwareManager;
using StagingManager = Velvenor.ZenveVik.Management.Core.StagingManager;
using SoftwareManagerConfig = Velvenor.ZenveVik.Management.Core.SoftwareManagerConfig;
using SoftwareManagerConfigReader = Velvenor.ZenveVik.Management.Core.SoftwareManagerConfigReader;
using StagingManagerConfig = Velvenor.ZenveVik.Management.Core.StagingManagerConfig;
using StagingManagerConfigReader = Velvenor.ZenveVik.Management.Core.StagingManagerConfigReader;
using log4net;

namespace Velvenor.ZenveVik.Management.Core
{
    /// <summary>
    /// Owns every subsystem instance. The public properties create a new wrapper on each get
    /// instead of exposing the internal objects directly.
    /// </summary>
    public class Daemon : IDaemon
    {
        /// <summary>
        /// Only stores the configuration and license. No component is built here; every subsystem
        /// reference stays null until Start runs.
        /// </summary>
        public Daemon(AppConfig appConfig, LicenseInfo licenseInfo)
        {
            this.appConfig = appConfig;
            this.licenseInfo = licenseInfo;
            sccmMetaData = null;
            permissionManager = null;
            sccmProxy = null;
            windowsUpdateManager = null;
            logger = null;
            softwareManager = null;
            stagingManager = null;
            deviceActionManager = null;
            sccmDeviceProvider = null;
            sccmUserProvider = null;
            dbManager = null;
            deviceStateMonitor = null;
            jobQueue = null;
            workerThreadPool = null;
            deviceImportManager = null;
            userManager = null;
            registeredActionsCache = null;
        }

        /// <summary>
        /// A new wrapper is built on every access and receives the field values current at that
        /// moment. A wrapper taken before Start keeps null references. One taken before Stop keeps
        /// references to components that Stop disposes.
        /// </summary>
        public IJobManager JobManager
        {
            get { return new JobManagerWrapper(permissionManager, jobQueue, logger, workerThreadPool); }
        }

        public IDeviceActionManager DeviceActionManager
        {
            // This wrapper is the only consumer of the registered-actions cache that Start
            // creates, along with the action manager and dbManager.
            get { return new DeviceActionManagerWrapper(permissionManager, deviceActionManager, dbManager, registeredActionsCache, logger); }
        }

        public IPermissionManager PermissionManager
        {
            get { return new PermissionManagerWrapper(permissionManager, logger); }
        }

        /// <summary>
        /// Unlike the other wrappers, this one gets only the user manager, with no permission
        /// manager or logger passed in.
        /// </summary>
        public IUserManager UserManager
        {
            get { return new UserManagerWrapper(userManager); }
        }

        public IDeviceImportManager DeviceImportManager
        {
            get { return new DeviceImportManagerWrapper(permissionManager, dbManager, deviceImportManager); }
        }

        public IStagingManager StagingManager
        {
            get { return new StagingManagerWrapper(permissionManager, stagingManager, logger); }
        }

        public IWindowsUpdateManager WindowsUpdateManager
        {
            get { return new WindowsUpdateManagerWrapper(permissionManager, windowsUpdateManager); }
        }

        public ISoftwareManager SoftwareManager
        {
            get { return new SoftwareManagerWrapper(permissionManager, softwareManager, logger); }
        }

        public Common.Devices.IDeviceManager DeviceManager
        {
            // The device and device type wrappers also receive licenseInfo, alongside dbManager
            // and the permission manager.
            get { return new DeviceManagerWrapper(permissionManager, dbManager, logger, licenseInfo); }
        }

        public IDeviceTypeManager DeviceTypeManager
        {
            get { return new DeviceTypeManagerWrapper(permissionManager, dbManager, logger, licenseInfo); }
        }

        /// <summary>
        /// Disposal is just Stop. Stop catches and logs its own exceptions, so a failure inside
        /// Stop's body does not leave Dispose with an exception.
        /// </summary>
        public void Dispose()
        {
            Stop();
        }

        /// <summary>
        /// Construction order matters: each component is built only after everything its
        /// constructor takes. Nothing is enabled until the whole graph exists and the events are
        /// wired.
        /// </summary>
        public void Start()
        {
            try
            {
                Log.Debug("Start");

                // One setting reader over the application database is shared by every config
                // reader below.
                var settingReader = new SettingReader(appConfig.DBConnectionString);

                // Each config reader returns null on failure. The first null throws, so later
                // sections are not read and the catch block runs Stop before rethrowing.
                var windowsUpdateManagerConfigReader = new WindowsUpdateManagerConfigReader(settingReader);
                var windowsUpdateManagerConfig = windowsUpdateManagerConfigReader.Read();
                if (windowsUpdateManagerConfig == null)
                {
                    throw new Exception("Read WindowsUpdateManagerConfig failed");
                }
                var softwareManagerConfigReader = new SoftwareManagerConfigReader(settingReader);
                var softwareManagerConfig = softwareManagerConfigReader.Read();
                if (softwareManagerConfig == null)
                {
                    throw new Exception("Read SoftwareManagerConfig failed");
                }
                var stagingManagerConfigReader = new StagingManagerConfigReader(settingReader);
                var stagingManagerConfig = stagingManagerConfigReader.Read();
                if (stagingManagerConfig == null)
                {
                    throw new Exception("Read StagingManagerConfig failed");
                }
                var sccmDeviceCacheConfigReader = new SccmDeviceCacheConfigReader(settingReader);
                var sccmDeviceCacheConfig = sccmDeviceCacheConfigReader.Read();
                if (sccmDeviceCacheConfig == null)
                {
                    throw new Exception("Read SccmDeviceCacheConfig failed");
                }
                var sccmUserProviderConfigReader = new SccmUserProviderConfigReader(settingReader);
                var sccmUserProviderConfig = sccmUserProviderConfigReader.Read();
                if (sccmUserProviderConfig == null)
                {
                    throw new Exception("Read SccmUserProviderConfig failed");
                }
                var deviceStateMonitorConfigReader = new DeviceStateMonitorConfigReader(settingReader);
                var deviceStateMonitorConfig = deviceStateMonitorConfigReader.Read();
                if (deviceStateMonitorConfig == null)
                {
                    throw new Exception("Read DeviceStateMonitorConfig failed");
                }
                var jobProcessingConfigReader = new JobProcessingConfigReader(settingReader);
                var jobProcessingConfig = jobProcessingConfigReader.Read();
                if (jobProcessingConfig == null)
                {
                    throw new Exception("Read JobProcessingConfig failed");
                }
                var dbManagerConfigReader = new DBManagerConfigReader(settingReader);
                var dbManagerConfig = dbManagerConfigReader.Read();
                if (dbManagerConfig == null)
                {
                    throw new Exception("Read DBManagerConfig failed");
                }
                // The SCCM proxy config is the only section whose reader also takes appConfig
                // besides the setting reader.
                var sccmProxyConfigReader = new SccmProxyConfigReader(settingReader, appConfig);
                var sccmProxyConfig = sccmProxyConfigReader.Read();
                if (sccmProxyConfig == null)
                {
                    throw new Exception("Read SccmProxyConfig failed");
                }

                // Created here and passed only to the DeviceActionManager wrappers handed out by
                // the property above.
                registeredActionsCache = new MemoryCache("registeredActions");

                var deviceEnvironment = new DeviceEnvironment(appConfig.ScriptDir);

                sccmProxy = SccmProxyFactory.Create(sccmProxyConfig);

                // The logger is created before the edition branch because the staging and software
                // managers in both branches take it.
                logger = new Management.Core.Logger(appConfig.DBConnectionString);

                IUserInfoReader userInfoReader;
                IUserSummaryStateFactory userSummaryStateFactory;
                ISoftwareStateFactory softwareStateFactory;
                // Professional and any higher edition get the full implementations; lower editions
                // get the Free variants with the same constructor arguments. The only difference
                // in arguments is FreeUserSummaryStateFactory, which takes none. Both branches use
                // the same UserInfoReader class.
                if (licenseInfo.EditionType >= EditionType.Professional)
                {
                    // The permission manager is created after these two managers because neither
                    // takes it, and before the user info reader and software manager, which both
                    // need it.
                    windowsUpdateManager = new Management.Core.WindowsUpdateManager(appConfig.DBConnectionString, windowsUpdateManagerConfig, sccmProxy);
                    stagingManager = new Management.Core.StagingManager(appConfig.DBConnectionString, stagingManagerConfig, deviceEnvironment, sccmProxy, logger, jobProcessingConfig.TimeoutDeviceCommand);
                    permissionManager = new PermissionManager(appConfig.DBConnectionString);
                    userInfoReader = new UserInfoReader(permissionManager, appConfig.DBConnectionString);
                    softwareStateFactory = new SoftwareStateFactory(appConfig.DBConnectionString);
                    softwareManager = new SoftwareManager(appConfig.DBConnectionString, softwareManagerConfig, sccmProxy, logger, permissionManager, userInfoReader, softwareStateFactory);
                    userSummaryStateFactory = new UserSummaryStateFactory(softwareStateFactory);
                }
                else
                {
                    windowsUpdateManager = new Management.Core.FreeWindowsUpdateManager(appConfig.DBConnectionString, windowsUpdateManagerConfig, sccmProxy);
                    stagingManager = new Management.Core.FreeStagingManager(appConfig.DBConnectionString, stagingManagerConfig, deviceEnvironment, sccmProxy, logger, jobProcessingConfig.TimeoutDeviceCommand);
                    permissionManager = new Management.Core.FreePermissionManager(appConfig.DBConnectionString);
                    userInfoReader = new UserInfoReader(permissionManager, appConfig.DBConnectionString);
                    softwareStateFactory = new Management.Core.FreeSoftwareStateFactory(appConfig.DBConnectionString);
                    softwareManager = new Management.Core.FreeSoftwareManager(appConfig.DBConnectionString, softwareManagerConfig, sccmProxy, logger, permissionManager, userInfoReader, softwareStateFactory);
                    userSummaryStateFactory = new FreeUserSummaryStateFactory();
                }
                deviceActionManager = new DeviceActionManager(appConfig.DBConnectionString, deviceEnvironment, logger);
                // EntityConnectionStringBuilder splits the Entity Framework connection string. The
                // SCCM providers get its inner provider connection string, not the full entity
                // string.
                var entityConnectionStringBuilder = new EntityConnectionStringBuilder(appConfig.DBConnectionString);
                sccmUserProvider = SccmUserProviderFactory.Create(sccmProxyConfig, entityConnectionStringBuilder.ProviderConnectionString, sccmUserProviderConfig.CheckInterval);
                sccmDeviceProvider = SccmDeviceProviderFactory.Create(sccmProxyConfig, entityConnectionStringBuilder.ProviderConnectionString, sccmDeviceCacheConfig.CheckInterval);
                // The user importer polls with the same check interval as the user provider it
                // reads from.
                userImporter = new UserImporter(appConfig.DBConnectionString, sccmUserProvider, sccmUserProviderConfig.CheckInterval);

                var primaryUserReader = new PrimaryUserReader(permissionManager, sccmProxy);

                // The license limits on device types and devices are passed into the readers here.
                IDeviceTypeInfoReader deviceTypeInfoReader = new DeviceTypeInfoReader(appConfig.DBConnectionString, licenseInfo.NumDeviceTypes, permissionManager);
                IDeviceInfoReader deviceInfoReader = new DeviceInfoReader(appConfig.DBConnectionString, licenseInfo.NumDevices, permissionManager, deviceTypeInfoReader, windowsUpdateManager, stagingManager, softwareManager, userInfoReader);
                IDeviceEventManager deviceEventManager = new DeviceEventManager();

                var userDeviceRelationWriter = new UserDeviceRelationWriter(appConfig.DBConnectionString);

                // dbManager takes nearly every earlier component, so it must come after all of
                // them. The device state monitor, worker pool and import manager below in turn
                // depend on it.
                dbManager = new DBManager(appConfig.DBConnectionString, dbManagerConfig.RefreshAllSystemCollection, deviceActionManager, softwareManager, stagingManager, windowsUpdateManager, deviceEnvironment, sccmProxy, sccmDeviceProvider, logger, permissionManager, primaryUserReader, deviceTypeInfoReader, deviceInfoReader, deviceEventManager, userDeviceRelationWriter);
                var deviceImportManagerConfig = new DeviceImportManagerConfig(appConfig.ImportManagerWorkDir);

                deviceStateMonitor = new DeviceStateMonitor(deviceStateMonitorConfig, deviceInfoReader, dbManager, sccmDeviceProvider);
                jobQueue = new JobQueue(appConfig.DBConnectionString);
                // The worker count and the device command timeout come from the job processing
                // config. The same timeout is also given to the staging manager above.
                workerThreadPool = new WorkerThreadPool(jobQueue, sccmProxy, jobProcessingConfig.NumWorkerThreads, jobProcessingConfig.TimeoutDeviceCommand);
                deviceImportManager = new Core.DeviceImportManager(deviceImportManagerConfig, dbManager, primaryUserReader);

                var userReader = new UserReader(permissionManager, deviceInfoReader, userSummaryStateFactory, appConfig.DBConnectionString);
                // userReader is passed for two separate constructor parameters.
                IUserModifier userModifier = new UserModifier(sccmProxy, userReader, userReader, userDeviceRelationWriter);
                userManager = new UserManager(userReader, userInfoReader, userModifier);

                // Three producers (dbManager, staging and software) push new jobs into the one
                // queue. Every completed job is then delivered to all three CompleteJob handlers.
                // The handlers are attached before the worker pool is enabled, so no worker can
                // finish a job while they are missing.
                dbManager.OnNewJob += jobQueue.Enqueue;
                stagingManager.OnNewJob += jobQueue.Enqueue;
                softwareManager.OnNewJob += jobQueue.Enqueue;
                workerThreadPool.OnJobCompleted += dbManager.CompleteJob;
                workerThreadPool.OnJobCompleted += stagingManager.CompleteJob;
                workerThreadPool.OnJobCompleted += softwareManager.CompleteJob;

                // The queue is restored only after it exists and all producers and handlers are
                // connected.
                jobQueue.Restore();

                // The metadata is read once here and stored for GetServerState. If SCCM cannot be
                // reached, Start fails and the partial setup is torn down.
                sccmMetaData = sccmProxy.GetMetaData();

                // Enable subsystems

                permissionManager.Enabled = true;
                // Enabling happens only after construction and wiring have all succeeded. Stop
                // disables these in roughly the reverse order.
                windowsUpdateManager.Enabled = true;
                logger.Enabled = true;
                softwareManager.Enabled = true;
                stagingManager.Enabled = true;
                deviceActionManager.Enabled = true;
                // The device provider and user importer are switched with Start/Stop rather than
                // an Enabled flag; Stop calls their Stop counterpart.
                sccmDeviceProvider.Start();
                userImporter.Start();
                deviceStateMonitor.Enabled = true;
                // The worker pool is enabled near the end, after the managers whose CompleteJob
                // handlers receive its results.
                workerThreadPool.Enabled = true;
                deviceImportManager.Enabled = true;

                Log.Debug("Started");
            }
            catch (Exception ex)
            {
                // Stop is called with whatever was built so far; its null checks skip the rest.
                // The bare throw rethrows the original exception with its stack intact.
                Log.Error("Start failed", ex);
                Stop();
                throw;
            }
        }

        /// <summary>
        /// Two passes: first every component is disabled, then each is disposed. The null checks
        /// let Stop run after a partial Start or a second time.
        /// </summary>
        public void Stop()
        {
            try
            {
                Log.Debug("Stop");

                // Disable subsystems

                if (deviceImportManager != null)
                {
                    deviceImportManager.Enabled = false;
                }
                // Polls every 100 ms until the pool reports Stopped, with no timeout. Only after
                // that are the managers disabled and the completion handlers removed.
                if (workerThreadPool != null)
                {
                    workerThreadPool.Enabled = false;
                    while (workerThreadPool.State != WorkerThreadPoolState.Stopped)
                    {
                        Thread.Sleep(100);
                    }
                }
                if (deviceStateMonitor != null)
                {
                    deviceStateMonitor.Enabled = false;
                }
                if (userImporter != null)
                {
                    userImporter.Stop();
                }
                if (sccmDeviceProvider != null)
                {
                    sccmDeviceProvider.Stop();
                }
                if (deviceActionManager != null)
                {
                    deviceActionManager.Enabled = false;
                }
                if (stagingManager != null)
                {
                    stagingManager.Enabled = false;
                }
                if (softwareManager != null)
                {
                    softwareManager.Enabled = false;
                }
                if (logger != null)
                {
                    logger.Enabled = false;
                }
                if (windowsUpdateManager != null)
                {
                    windowsUpdateManager.Enabled = false;
                }
                if (permissionManager != null)
                {
                    permissionManager.Enabled = false;
                }

                // Second pass: disposal, in nearly the same order as disabling above.
                if (deviceImportManager != null)
                {
                    deviceImportManager.Dispose();
                }
                if (workerThreadPool != null)
                {
                    // Start builds the software manager, staging manager and dbManager before the
                    // worker pool. So whenever the pool exists here, the three handler owners
                    // exist too.
                    workerThreadPool.OnJobCompleted -= softwareManager.CompleteJob;
                    workerThreadPool.OnJobCompleted -= stagingManager.CompleteJob;
                    workerThreadPool.OnJobCompleted -= dbManager.CompleteJob;

                    workerThreadPool.Dispose();
                }
                if (deviceStateMonitor != null)
                {
                    deviceStateMonitor.Dispose();
                }
                if (dbManager != null)
                {
                    // Removes the subscription that Start added to feed new dbManager jobs into
                    // the queue.
                    dbManager.OnNewJob -= jobQueue.Enqueue;
                }
                if (sccmDeviceProvider != null)
                {
                    sccmDeviceProvider.Dispose();
                }
                if (deviceActionManager != null)
                {
                    deviceActionManager.Dispose();
                }
                if (stagingManager != null)
                {
                    // The job-queue subscription is removed before the manager is disposed.
                    stagingManager.OnNewJob -= jobQueue.Enqueue;
                    stagingManager.Dispose();
                }
                if (softwareManager != null)
                {
                    softwareManager.OnNewJob -= jobQueue.Enqueue;
                    softwareManager.Dispose();
                }
                if (logger != null)
                {
                    logger.Dispose();
                }
                if (windowsUpdateManager != null)
                {
                    windowsUpdateManager.Dispose();
                }
                if (permissionManager != null)
                {
                    permissionManager.Dispose();
                }

                Log.Debug("Stopped");
            }
            catch (Exception ex)
            {
                // A failure is logged as a warning and not rethrown. Any later steps in the try
                // block are skipped, but the finally block still clears the fields.
                Log.Warn("Stop failed", ex);
            }
            finally
            {
                // Clearing the fields makes later property gets and GetServerState see null
                // components until Start runs again.
                userManager = null;
                deviceImportManager = null;
                workerThreadPool = null;
                jobQueue = null;
                deviceStateMonitor = null;
                dbManager = null;
                sccmDeviceProvider = null;
                sccmUserProvider = null;
                deviceActionManager = null;
                stagingManager = null;
                softwareManager = null;
                logger = null;
                windowsUpdateManager = null;
                sccmProxy = null;
                permissionManager = null;
                sccmMetaData = null;
            }
        }

        /// <summary>
        /// Builds a summary for the calling user from the SCCM metadata and from device and user
        /// lists. It relies on Start having completed, since dbManager, userManager and
        /// sccmMetaData are all read without null checks.
        /// </summary>
        public Common.ServerState GetServerState()
        {
            // The caller's Windows identity comes from the current WCF operation, so this only
            // works inside a service call. The as cast yields null for a non-Windows identity.
            // This line sits outside the try, so a failure here is not logged.
            var windowsIdentity = OperationContext.Current.ClaimsPrincipal.Identity as System.Security.Principal.WindowsIdentity;
            try
            {
                Log.Debug("GetServerState");

                // The total count comes from dbManager, while the managed count below is the
                // number of devices listed for this identity. The two can differ.
                int totalDeviceCount = dbManager.GetDeviceCount();
                ICollection<DeviceInfo> infoDevices = dbManager.ListDeviceInfos(windowsIdentity, null).Items;

                int totalUserCount = userManager.GetUserCount();
                ICollection<Common.Users.UserInfo> infoUsers = userManager.ListUserInfos(windowsIdentity, null).Items;

                var result = new Common.ServerState();
                result.LicenseInfo = licenseInfo;
                result.SccmServerName = sccmMetaData.ServerName;
                result.SccmSiteName = sccmMetaData.SiteName;
                result.SccmSiteCode = sccmMetaData.ConnectedSiteCode;
                result.SqlServerName = sccmMetaData.SqlDataSource;
                result.SqlDatabaseName = sccmMetaData.SqlDatabase;
                result.TotalDeviceCount = totalDeviceCount;
                result.NumberOfManagedDevices = infoDevices.Count();
                // Each figure is a count over the same device list. Example: for five devices,
                // with two StagingInProgress, one InstallFailure and one UninstallFailure, this
                // yields 2 in progress and 2 with staging errors.
                result.NumberOfDevicesWithStagingInProgress = infoDevices.Where(x => x.StagingState == StagingSummaryState.StagingInProgress).Count();
                result.NumberOfDevicesWithStagingErrors = infoDevices.Where(x => x.StagingState == StagingSummaryState.InstallFailure ||
                                                                x.StagingState == StagingSummaryState.UninstallFailure).Count();
                // "Not in sync" is counted as devices whose DeviceState is DeviceError.
                result.NumberOfDevicesNotSync = infoDevices.Where(x => x.DeviceState == DeviceState.DeviceError).Count();
                result.NumberOfDevicesWithApplicationErrors = infoDevices.Where(x => x.SoftwareState == SoftwareSummaryState.Error).Count();
                result.TotalUserCount = totalUserCount;
                // Managed users are the users listed for this identity. TotalUserCount comes
                // separately from GetUserCount.
                result.NumberOfManagedUsers = infoUsers.Count();

                Log.Debug("GetServerState done");
                return result;
            }
            catch (Exception ex)
            {
                // The failure is logged at Debug level only, then rethrown unchanged to the
                // caller.
                Log.Debug("GetServerState failed", ex);
                throw;
            }
        }

        /// <summary>
        /// Set once in the constructor. Every field below it is built in Start and, except for the
        /// user importer and the cache, reset to null in Stop.
        /// </summary>
        private readonly AppConfig appConfig;
        private readonly LicenseInfo licenseInfo;
        /// <summary>
        /// Fetched once per Start and read by GetServerState for the server, site and SQL details.
        /// </summary>
        private SccmMetaData sccmMetaData;
        private IPermissionManagerInternal permissionManager;
        private WorkerThreadPool workerThreadPool;
        private IWindowsUpdateManagerInternal windowsUpdateManager;
        private ILoggerInternal logger;
        private ISoftwareManagerInternal softwareManager;
        private IStagingManagerInternal stagingManager;
        private IDeviceActionManagerInternal deviceActionManager;
        private IInternalSccmDeviceProvider sccmDeviceProvider;
        private ISccmUserProvider sccmUserProvider;
        private IDBManager dbManager;
        private DeviceStateMonitor deviceStateMonitor;
        private ISccmProxy sccmProxy;
        private IJobQueue jobQueue;
        private DeviceImportManager deviceImportManager;
        private IUserManagerInternal userManager;
        private UserImporter userImporter;
        /// <summary>
        /// Named cache built in Start and handed to every DeviceActionManager wrapper.
        /// </summary>
        private MemoryCache registeredActionsCache;

        /// <summary>
        /// One log4net logger for the class, named after the declaring type found through
        /// reflection.
        /// </summary>
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    }
}
