/*
 * Lists current and archived jobs, and starts, stops and reports on the server's worker thread
 * pool.
 */
using System.Collections.Generic;

namespace Velvenor.ZenveVik.Management.Common.Jobs
{
    public interface IJobManager
    {
        ICollection<Job> ListJobs();

        ICollection<Job> ListArchivedJobs();

        void StartWorkerThreadPool();

        void StopWorkerThreadPool();

        WorkerThreadPoolInfo GetWorkerThreadPoolInfo();
    }
}
