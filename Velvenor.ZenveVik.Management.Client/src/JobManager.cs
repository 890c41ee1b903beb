/*
 * Forwards job listing and worker-pool control to the WCF job proxy, mapping any errors to
 * EcmServerException.
 */
using Velvenor.ZenveVik.Management.Common.Jobs;
using Velvenor.ZenveVik.Management.Wcf;
using System.Collections.Generic;

namespace Velvenor.ZenveVik.Management.Client
{
    internal class JobManager : AbstractManager, IJobManager
    {
        private readonly IWcfJobManager manager;

        public JobManager(IWcfJobManager manager)
        {
            this.manager = manager;
        }

        public ICollection<Job> ListJobs()
        {
            return ExecuteFunction(manager.ListJobs);
        }

        public ICollection<Job> ListArchivedJobs()
        {
            return ExecuteFunction(manager.ListArchivedJobs);
        }

        /// <summary>
        /// Start and stop return nothing, so they go through ExecuteAction with the proxy method
        /// passed as a method group.
        /// </summary>
        public void StartWorkerThreadPool()
        {
            ExecuteAction(manager.StartWorkerThreadPool);
        }

        public void StopWorkerThreadPool()
        {
            ExecuteAction(manager.StopWorkerThreadPool);
        }

        public WorkerThreadPoolInfo GetWorkerThreadPoolInfo()
        {
            return ExecuteFunction(manager.GetWorkerThreadPoolInfo);
        }
    }
}
