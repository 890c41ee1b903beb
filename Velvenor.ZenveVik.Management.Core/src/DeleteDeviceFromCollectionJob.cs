/*
 * Runs a job that removes one device from a collection through the proxy passed to DoExec, and
 * turns the outcome into a JobResult instead of letting exceptions escape. The constructor keeps
 * the job data and passes the shared job fields to AbstractJob with the DeleteDeviceFromCollection
 * type. DoGetJobData hands back that same data object.
 */
using System;
using System.Reflection;
using log4net;
using Velvenor.ZenveVik.Management.Common.Jobs;
using Velvenor.ZenveVik.Management.Sccm;
using Newtonsoft.Json;
using System.Linq;

namespace Velvenor.ZenveVik.Management.Core
{
    using Velvenor.ZenveVik.Management.Common;

    public class DeleteDeviceFromCollectionJob : AbstractJob
    {
        private DeleteDeviceFromCollectionJobData jobData;

        public DeleteDeviceFromCollectionJob(int id,
                               string scopeID,
                               Guid transactionID,
                               string userName,
                               DateTime creationTime,
                               DeleteDeviceFromCollectionJobData jobData,
                               string commandAfterSuccessJob,
                               ResourceInfo allocatedResource):
            base(id, scopeID, transactionID, userName, creationTime, JobType.DeleteDeviceFromCollection, commandAfterSuccessJob, allocatedResource)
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
                // The proxy takes a batch of names, so the single device is wrapped in a
                // one-element array; for example "PC01" becomes ["PC01"].
                var deviceNames = new string[] { jobData.DeviceName };
                sccmProxy.DeleteDevicesFromCollection(jobData.CollectionID, deviceNames);
                return new JobResult(true, "Device deleted successfully from Collection");
            }
            catch (Exception x)
            {
                // Any exception from the proxy becomes a failed result whose message carries only
                // the exception text. The full exception, with its stack, goes to the log.
                string msg = string.Format("Delete Device from Collection failed. {0}", x.Message);
                Log.Error("Delete Device from Collection failed", x);
                return new JobResult(false, msg);
            }
        }

        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    }

}
