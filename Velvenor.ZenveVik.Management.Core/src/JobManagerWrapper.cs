/*
 * Implements IJobManager for calls made inside a WCF operation, taking the caller's Windows
 * identity from the current OperationContext. The list calls resolve the caller's profiles for the
 * named action, gather the distinct device IDs and user resource IDs those profiles grant, and ask
 * the job queue for matching jobs. Start and stop switch the worker pool's Enabled flag and write
 * an audit entry under the caller's name. Every method writes debug lines to log4net and, on
 * failure, logs an error before rethrowing the original exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Security.Principal;

using log4net;

using Velvenor.ZenveVik.Management.Common;
using Velvenor.ZenveVik.Management.Common.Jobs;

namespace Velvenor.ZenveVik.Management.Core
{
    internal class JobManagerWrapper : IJobManager
    {
        private readonly IPermissionManagerInternal permissionManager;
        private readonly IJobQueue jobQueue;
        private readonly ILoggerInternal logger;
        private readonly WorkerThreadPool workerThreadPool;

        /// <summary>
        /// The log4net logger is named after this class, found through the declaring type of the
        /// current method.
        /// </summary>
        private static readonly ILog Log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        public JobManagerWrapper(IPermissionManagerInternal permissionManager, IJobQueue jobQueue, ILoggerInternal logger, WorkerThreadPool workerThreadPool)
        {
            this.permissionManager = permissionManager;
            this.jobQueue = jobQueue;
            this.logger = logger;
            this.workerThreadPool = workerThreadPool;
        }

        #region IJobManager Members

        public ICollection<Job> ListJobs()
        {
            // OperationContext.Current is null outside a service operation, so this line throws
            // there. The as-cast gives null for an identity that is not a WindowsIdentity.
            var userIdentity = OperationContext.Current.ClaimsPrincipal.Identity as WindowsIdentity;

            try
            {
                Log.Debug("ListJobs");

                // The action name selects which of the caller's profiles count. ListArchivedJobs
                // passes its own name, so the rights for the two lists can differ.
                ICollection<int> profileIDs = this.permissionManager.ListProfileIDs("ListJobs", userIdentity);

                // Both ID sets are deferred Distinct queries that the job queue enumerates, not
                // this method. A device or user granted by several profiles appears once.
                IEnumerable<int> deviceIDs = this.permissionManager.ListProfileDeviceAccessItems(profileIDs).Select(x => x.DeviceID).Distinct();
                IEnumerable<int> userIdentityIDs = this.permissionManager.ListProfileUserAccessItems(profileIDs).Select(x => x.UserResourceID).Distinct();

                ICollection<Job> jobs = jobQueue.ListJobs(deviceIDs, userIdentityIDs);

                Log.Debug("ListJobs done");

                return jobs;
            }
            catch (Exception e)
            {
                Log.Error("ListJobs failed", e);

                // A bare throw keeps the original stack trace for the caller.
                throw;
            }
        }

        public ICollection<Job> ListArchivedJobs()
        {
            var userIdentity = OperationContext.Current.ClaimsPrincipal.Identity as WindowsIdentity;

            try
            {
                Log.Debug("ListArchivedJobs");

                ICollection<int> profileIDs = this.permissionManager.ListProfileIDs("ListArchivedJobs", userIdentity);

                IEnumerable<int> deviceIDs = this.permissionManager.ListProfileDeviceAccessItems(profileIDs).Select(x => x.DeviceID).Distinct();
                IEnumerable<int> userIdentityIDs = this.permissionManager.ListProfileUserAccessItems(profileIDs).Select(x => x.UserResourceID).Distinct();

                ICollection<Job> result = jobQueue.ListArchivedJobs(deviceIDs, userIdentityIDs);

                Log.Debug("ListArchivedJobs done");

                return result;
            }
            catch (Exception e)
            {
                Log.Error("ListArchivedJobs failed", e);

                throw;
            }
        }

        public void StartWorkerThreadPool()
        {
            // The identity is read before the try, so its name is available to both the success
            // and the error audit entries.
            var userIdentity = OperationContext.Current.ClaimsPrincipal.Identity as WindowsIdentity;

            try
            {
                Log.Debug("StartWorkerThreadPool");

                // The flag is set before the audit entry. If LogInfo throws, the pool stays
                // enabled and an error entry for StartJobQueue is written instead.
                this.workerThreadPool.Enabled = true;

                this.logger.LogInfo(userIdentity.Name, ActionType.StartJobQueue);

                Log.Debug("StartWorkerThreadPool done");
            }
            catch (Exception e)
            {
                // Only the exception message goes to the audit log; the full exception is written
                // to log4net on the next line.
                this.logger.LogError(userIdentity.Name, ActionType.StartJobQueue, null, null, e.Message);

                Log.Error("StartWorkerThreadPool failed", e);

                throw;
            }
        }

        public void StopWorkerThreadPool()
        {
            var userIdentity = OperationContext.Current.ClaimsPrincipal.Identity as WindowsIdentity;

            try
            {
                Log.Debug("StopWorkerThreadPool");

                // This follows the same order as StartWorkerThreadPool: the flag is cleared first,
                // then audited as StopJobQueue.
                this.workerThreadPool.Enabled = false;

                this.logger.LogInfo(userIdentity.Name, ActionType.StopJobQueue);

                Log.Debug("StopWorkerThreadPool done");
            }
            catch (Exception e)
            {
                this.logger.LogError(userIdentity.Name, ActionType.StopJobQueue, null, null, e.Message);

                Log.Error("StopWorkerThreadPool failed", e);

                throw;
            }
        }

        public WorkerThreadPoolInfo GetWorkerThreadPoolInfo()
        {
            // This method reads no caller identity and writes no audit entry. It copies the pool's
            // thread count and state into a fresh info object.
            try
            {
                Log.Debug("GetWorkerThreadPoolInfo");

                var result = new WorkerThreadPoolInfo();

                result.NumberOfWorkingThreads = this.workerThreadPool.NumThreads;
                result.WorkerThreadPoolState = this.workerThreadPool.State;

                Log.Debug("GetWorkerThreadPoolInfo done");

                return result;
            }
            catch (Exception e)
            {
                Log.Error("GetWorkerThreadPoolInfo failed", e);

                throw;
            }
        }

        #endregion
    }
}
