using Velvenor.ZenveVik.Management.Common;
using Velvenor.ZenveVik.Management.Common.Jobs;
using Velvenor.ZenveVik.Management.Sccm;
using log4net;
using System;
using System.Reflection;

namespace Velvenor.ZenveVik.Management.Core
{
    /// <summary>
    /// Base for queued jobs. Subclasses supply the payload and the work, and Exec turns any
    /// exception they let escape into a failed JobResult instead of throwing to the caller.
    /// </summary>
    public abstract class AbstractJob
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        protected AbstractJob(int id, string scopeID, Guid transactionID, string userName, DateTime creationTime, JobType jobType, string commandAfterSuccessJob, ResourceInfo allocatedResource)
        {
            ID = id;
            ScopeID = scopeID;
            TransactionID = transactionID;
            UserName = userName;
            CreationTime = creationTime;
            JobType = jobType;
            CommandAfterSuccessJob = commandAfterSuccessJob;
            AllocatedResource = allocatedResource;
        }

        public int ID { get; private set; }
        public string ScopeID { get; private set; }
        public Guid TransactionID { get; private set; }
        public string UserName { get; private set; }
        public DateTime CreationTime { get; private set; }
        public JobType JobType { get; private set; }
        public Object JobData
        {
            get
            {
                return DoGetJobData();
            }
        }

        public string CommandAfterSuccessJob { get; private set; }
        public ResourceInfo AllocatedResource { get; private set; }

        /// <summary>
        /// Never throws. An exception from DoExec becomes a JobResult with success false and the
        /// exception message appended.
        /// </summary>
        public JobResult Exec(ISccmProxy sccmProxy)
        {
            try
            {
                Log.Debug("Exec");
                var retval = DoExec(sccmProxy);
                Log.DebugFormat("Exec done");
                return retval;
            }
            catch (Exception ex)
            {
                var failedMessage = string.Format("Unexpected Error while executing Job. {0}", ex.Message);
                Log.Error("Unexpected Error while executing Job", ex);
                return new JobResult(false, failedMessage);
            }
        }

        /// <summary>
        /// Returns the job's payload object; JobData forwards to it on every read.
        /// </summary>
        protected abstract object DoGetJobData();
        protected abstract JobResult DoExec(ISccmProxy sccmProxy);
    }
}
