using log4net;
using Velvenor.ZenveVik.Management.Common;
using Velvenor.ZenveVik.Management.Common.Jobs;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Velvenor.ZenveVik.Management.Core
{
    /// <summary>
    /// Moves devices between the install and the uninstall collection of a software: the devices
    /// join the collection of the action and leave the other one.
    /// </summary>
    public class CollectionAssignmentJob : AbstractJob
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private CollectionAssignmentJobData jobData;

        public CollectionAssignmentJob(
            int id,
            string scopeID,
            Guid transactionID,
            string userName,
            DateTime creationTime,
            CollectionAssignmentJobData jobData,
            string commandAfterSuccessJob,
            ResourceInfo allocatedResource
        )
            : base(
                id,
                scopeID,
                transactionID,
                userName, creationTime,
                JobType.CollectionAssignment,
                commandAfterSuccessJob,
                allocatedResource
            )
        {
            this.jobData = jobData;
        }

        protected override object DoGetJobData()
        {
            return jobData;
        }

        protected override JobResult DoExec(Sccm.ISccmProxy sccmProxy)
        {
            string addCollectionID;
            string deleteCollectionID;

            switch (jobData.SoftwareAction)
            {
                case Common.Software.SoftwareAction.Install:
                    addCollectionID = jobData.InstallCollectionID;
                    deleteCollectionID = jobData.UninstallCollectionID;
                    break;
                case Common.Software.SoftwareAction.Uninstall:
                    addCollectionID = jobData.UninstallCollectionID;
                    deleteCollectionID = jobData.InstallCollectionID;
                    break;
                default:
                    return new JobResult(false, string.Format("Unknown SoftwareAction '{0}'", jobData.SoftwareAction));
            }

            try
            {
                bool isSuccess = false;
                bool hasAddCollID = !string.IsNullOrEmpty(addCollectionID);
                bool hasDeleteCollID = !string.IsNullOrEmpty(deleteCollectionID);

                if (hasAddCollID && hasDeleteCollID)
                {
                    isSuccess = sccmProxy.AddDevicesToCollection(addCollectionID, jobData.DeviceNames.ToArray());

                    if (isSuccess)
                        sccmProxy.DeleteDevicesFromCollection(deleteCollectionID, jobData.DeviceNames.ToArray());
                }
                else if (hasAddCollID)
                {
                    isSuccess = sccmProxy.AddDevicesToCollection(addCollectionID, jobData.DeviceNames.ToArray());
                }
                else if (hasDeleteCollID)
                {
                    isSuccess = sccmProxy.DeleteDevicesFromCollection(deleteCollectionID, jobData.DeviceNames.ToArray());
                }

                var strMessage = isSuccess ? string.Format("SoftwareAction {0} completed successfully", jobData.SoftwareAction) :
                        string.Format("Complete SoftwareAction {0} failed", jobData.SoftwareAction);
                return new JobResult(isSuccess, strMessage);
            }
            catch (Exception ex)
            {
                Log.Error("CollectionAssignmentJob failed", ex);
                string strMessage = string.Format("Complete SoftwareAction {0} failed. {1}", jobData.SoftwareAction, ex);
                return new JobResult(false, strMessage);
            }
        }
    }

    public class CollectionAssignmentJobData
    {
        public CollectionAssignmentJobData(
            Common.Software.SoftwareAction softwareAction,
            string installCollectionID,
            string uninstallCollectionID,
            IEnumerable<string> deviceNames
        )
        {
            SoftwareAction = softwareAction;
            InstallCollectionID = installCollectionID;
            UninstallCollectionID = uninstallCollectionID;
            DeviceNames = deviceNames;
        }

        [JsonProperty]
        public Common.Software.SoftwareAction SoftwareAction { get; private set; }

        [JsonProperty]
        public string InstallCollectionID { get; private set; }

        [JsonProperty]
        public string UninstallCollectionID { get; private set; }

        [JsonProperty]
        public IEnumerable<string> DeviceNames { get; private set; }
    }
}
