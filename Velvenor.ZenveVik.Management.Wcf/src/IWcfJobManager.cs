/*
 * Declares the WCF contract for listing current and archived jobs and for starting, stopping and
 * inspecting the worker thread pool.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using Velvenor.ZenveVik.Management.Common;
using Velvenor.ZenveVik.Management.Common.Users;
using Velvenor.ZenveVik.Management.Common.Permissions;
using Velvenor.ZenveVik.Management.Common.Jobs;

namespace Velvenor.ZenveVik.Management.Wcf
{
    [ServiceContract]
    public interface IWcfJobManager
    {
        /// <summary>
        /// Both list calls take no filter and return full Job objects rather than summaries.
        /// </summary>
        [OperationContract(Action = "ListJobs")]
        [FaultContract(typeof(WcfFaultMessage))]
        ICollection<Job> ListJobs();

        [OperationContract(Action = "ListArchivedJobs")]
        [FaultContract(typeof(WcfFaultMessage))]
        ICollection<Job> ListArchivedJobs();

        /// <summary>
        /// Start and stop are void request-reply operations. The caller blocks until the service
        /// replies, and failures arrive as WcfFaultMessage faults.
        /// </summary>
        [OperationContract(Action = "StartWorkerThreadPool")]
        [FaultContract(typeof(WcfFaultMessage))]
        void StartWorkerThreadPool();

        [OperationContract(Action = "StopWorkerThreadPool")]
        [FaultContract(typeof(WcfFaultMessage))]
        void StopWorkerThreadPool();

        [OperationContract(Action = "GetWorkerThreadPoolInfo")]
        [FaultContract(typeof(WcfFaultMessage))]
        WorkerThreadPoolInfo GetWorkerThreadPoolInfo();
    }
}
