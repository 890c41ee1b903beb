/*
 * Implements IJobManager with every member throwing EcmServerException carrying the key
 * LICENSE_EXPIRED. Listing jobs and starting, stopping or inspecting the worker pool therefore
 * always fail. The class keeps no state, needs no dependencies, and fits anywhere an IJobManager
 * is expected.
 */
using System.Collections.Generic;
using System.ServiceModel;
using System.Security.Principal;

using log4net;

using Velvenor.ZenveVik.Management.Common.Jobs;

namespace Velvenor.ZenveVik.Management.Core
{
    internal class JobManagerNotLicensed : IJobManager
    {
        public JobManagerNotLicensed()
        {
        }

        #region IJobManager Members

        public ICollection<Job> ListJobs()
        {
            throw new Common.EcmServerException("LICENSE_EXPIRED");
        }

        public ICollection<Job> ListArchivedJobs()
        {
            throw new Common.EcmServerException("LICENSE_EXPIRED");
        }

        public void StartWorkerThreadPool()
        {
            throw new Common.EcmServerException("LICENSE_EXPIRED");
        }

        public void StopWorkerThreadPool()
        {
            throw new Common.EcmServerException("LICENSE_EXPIRED");
        }

        public WorkerThreadPoolInfo GetWorkerThreadPoolInfo()
        {
            throw new Common.EcmServerException("LICENSE_EXPIRED");
        }

        #endregion
    }
}
