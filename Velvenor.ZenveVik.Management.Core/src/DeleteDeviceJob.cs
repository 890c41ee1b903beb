/*
 * Deletes a device through the proxy as a job, and holds the checked worker-thread count and
 * device-command timeout for job processing. Like DeleteDeviceFromCollectionJob, DeleteDeviceJob
 * stores its data in the constructor and returns it from DoGetJobData. DoExec maps success or an
 * exception to a JobResult. JobProcessingConfig rejects a bad thread count when it is built, so
 * any instance that exists holds a count from 1 to 20.
 */
using System;
using System.Reflection;
using log4net;
using Velvenor.ZenveVik.Management.Common.Jobs;
using Velvenor.ZenveVik.Management.Sccm;
using Newtonsoft.Json;

namespace Velvenor.ZenveVik.Management.Core
{
    using Velvenor.ZenveVik.Management.Common;

    public class DeleteDeviceJob : AbstractJob
    {
        private DeleteDeviceJobData jobData;

        public DeleteDeviceJob(int id,
                               string scopeID,
                               Guid transactionID,
                               string userName,
                               DateTime creationTime,
                               DeleteDeviceJobData jobData,
                               string commandAfterSuccessJob,
                               ResourceInfo allocatedResource): 
            base(id, scopeID, transactionID, userName, creationTime, JobType.DeleteDevice, commandAfterSuccessJob, allocatedResource)
        {
            this.jobData = jobData;
        }

        protected override object DoGetJobData()
        {
            return jobData;
        }

        protected override JobResult DoExec(ISccmProxy sccmProxy)
        {
            try
            {
                string msg = string.Empty;
                // When DeleteSccmObject is false nothing is deleted, yet the job still reports
                // success with a message saying so.
                if (this.jobData.DeleteSccmObject)
                {
                    sccmProxy.DeleteDevice(this.jobData.DeviceName);
                    msg = "Device deleted successfully";
                }
                else
                {
                    msg = "Option deleteSccmObject is false, do nothing";
                }
                return new JobResult(true, msg);
            }
            catch (Exception x)
            {
                // A failure surfaces as a failed JobResult that carries the exception message, not
                // as a thrown error.
                string msg = string.Format("Delete Device failed. {0}", x.Message);
                Log.Error("Delete Device failed", x);
                return new JobResult(false, msg);
            }
        }

        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    }

    public class JobProcessingConfig
    {
        public JobProcessingConfig(int numWorkerThreads, TimeSpan timeoutDeviceCommand)
        {
            // The accepted range is 1 to 20 inclusive. A value of 0, a negative value or 21 throws
            // ArgumentException, so callers that read these values from settings must be ready for
            // that.
            if (numWorkerThreads <= 0 || numWorkerThreads > 20)
            {
                throw new ArgumentException("NumWorkerThreads must be between 1 and 20");
            }

            this.NumWorkerThreads = numWorkerThreads;
            // The timeout is stored without a check; any TimeSpan, including zero, is accepted.
            this.TimeoutDeviceCommand = timeoutDeviceCommand;
        }

        public int NumWorkerThreads { get; private set; }

        public TimeSpan TimeoutDeviceCommand { get; private set; }

        public override string ToString()
        {
            return string.Format("NumWorkerThreads='{0}' TimeoutDeviceCommand='{1}'",
                this.NumWorkerThreads,
                this.TimeoutDeviceCommand);
        }
    }
}
