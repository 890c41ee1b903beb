using Velvenor.ZenveVik.Management.Common;
using Velvenor.ZenveVik.Management.Common.Jobs;
using Velvenor.ZenveVik.Management.Sccm;
using log4net;
using System;
using System.Linq;
using System.Reflection;

namespace Velvenor.ZenveVik.Management.Core
{
    /// <summary>
    /// Applies variables, collection memberships and primary users to an existing device. Only the
    /// variable update decides success.
    /// </summary>
    public class ApplyConfigDeviceJob : AbstractJob
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private ApplyConfigDeviceJobData jobData;

        public ApplyConfigDeviceJob(int id, string scopeID, Guid transactionID, string userName, DateTime creationTime, ApplyConfigDeviceJobData jobData, string commandAfterSuccessJob, ResourceInfo allocatedResource)
            : base(id, scopeID, transactionID, userName, creationTime, JobType.ApplyConfigDevice, commandAfterSuccessJob, allocatedResource)
        {
            this.jobData = jobData;
        }

        protected override object DoGetJobData()
        {
            return jobData;
        }

        protected override JobResult DoExec(ISccmProxy sccmProxy)
        {
            var message = string.Empty;

            //Update Device
            try
            {
                // A failure here is the only thing that fails the job; it also skips collections
                // and primary users.
                sccmProxy.UpdateDevice(jobData.DeviceName, jobData.DeviceVariableItems, jobData.DeviceVariableItemsToDelete);
            }
            catch (Exception ex)
            {
                message = string.Format("Update Device failed. {0}", ex.Message);
                Log.Error("Update Device failed", ex);
            }

            //Set CollectionIDs
            if (string.IsNullOrEmpty(message))
            {
                // Null means leave memberships untouched. Memberships are only added here, never
                // removed.
                if(jobData.CollectionIDs != null)
                {
                    try
                    {
                        // One call per collection. A throw stops the remaining collections, and
                        // the error is only logged as a warning.
                        foreach(var collectionID in jobData.CollectionIDs)
                        {
                            sccmProxy.AddDevicesToCollection(collectionID, new string[] { jobData.DeviceName });
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.Warn("Set Collection Memberships failed", ex);
                    }
                }

                // Null means leave primary users untouched. An empty list removes every current
                // primary user.
                if (jobData.PrimaryUsers != null)
                {
                    try
                    {
                        // Lazy query: each Except below enumerates it again, so ListPrimaryUsers
                        // runs once per ToArray.
                        var currentPrimaryUsers = sccmProxy.ListPrimaryUsers(jobData.DeviceName).Select(x => x.UniqueUserName);
                        var pusToAdd = jobData.PrimaryUsers.Except(currentPrimaryUsers);
                        // Makes the device's primary users match the requested list. Current {a,b}
                        // with requested {b,c} adds c and deletes a.
                        var pusToDelete = currentPrimaryUsers.Except(jobData.PrimaryUsers);

                        sccmProxy.AddPrimaryUsers(jobData.DeviceName, pusToAdd.ToArray());
                        sccmProxy.DeletePrimaryUsers(jobData.DeviceName, pusToDelete.ToArray());
                    }
                    catch (Exception ex)
                    {
                        // Failures in collections or primary users are logged as warnings and
                        // still report success.
                        Log.Warn("Set Primary Users failed", ex);
                    }
                }
            }

            var success = string.IsNullOrEmpty(message);
            if (success)
            {
                message = "Device configuration applied successfully";
            }

            return new JobResult(success, message);
        }
    }
}
