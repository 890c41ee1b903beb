/*
 * Runs an UpdateDevice job against the SCCM proxy by updating the device's variables and then
 * reconciling its primary users with the requested list. The second step runs only if the first
 * raised no exception, and a failure in either step is logged and returned as a failed JobResult
 * carrying the exception message rather than rethrown.
 */
using Velvenor.ZenveVik.Management.Common;
using Velvenor.ZenveVik.Management.Common.Jobs;
using Velvenor.ZenveVik.Management.Sccm;
using log4net;
using System;
using System.Linq;
using System.Reflection;

namespace Velvenor.ZenveVik.Management.Core
{
	public class UpdateDeviceJob : AbstractJob
	{
		private UpdateDeviceJobData jobData;
		private static readonly ILog Log = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

		public UpdateDeviceJob(int id, string scopeID, Guid transactionID, string userName, DateTime creationTime,
			UpdateDeviceJobData jobData, string commandAfterSuccessJob, ResourceInfo allocatedResource)
			: base(id, scopeID, transactionID, userName, creationTime, JobType.UpdateDevice, commandAfterSuccessJob, allocatedResource)
		{
			this.jobData = jobData;
		}


        protected override object DoGetJobData()
        {
            return this.jobData;
        }

        protected override JobResult DoExec(ISccmProxy sccmProxy)
		{
            var failureMessage = string.Empty;

			try
			{
                sccmProxy.UpdateDevice(jobData.DeviceName, jobData.DeviceVariableItems, jobData.DeviceVariablesToDelete);
			}
			catch (Exception ex)
			{
                failureMessage = string.Format("Update Device failed. {0}", ex.Message);
                Log.Error("Update Device failed", ex);
			}

            // An empty failure message doubles as the success flag, so primary users are skipped
            // once the device update has failed.
            if (string.IsNullOrEmpty(failureMessage))
            {
                try
                {
                    // Both conditions are needed: with a null list nothing is changed even when
                    // the flag is set.
                    if (jobData.PrimaryUsers != null && jobData.HandlePrimaryUsers)
                    {
                        var oldPrimaryUsers = sccmProxy.ListPrimaryUsers(jobData.DeviceName).Select(x => x.UniqueUserName);
                        // Except returns distinct set differences; for example, requested {a, b}
                        // against current {b, c} adds a and deletes c, leaving b untouched, and
                        // additions are sent before deletions.
                        var usersToAdd = jobData.PrimaryUsers.Except(oldPrimaryUsers);
                        var usersToDelete = oldPrimaryUsers.Except(jobData.PrimaryUsers);
                        sccmProxy.AddPrimaryUsers(jobData.DeviceName, usersToAdd.ToArray());
                        sccmProxy.DeletePrimaryUsers(jobData.DeviceName, usersToDelete.ToArray());
                    }
                }
                catch (Exception ex)
                {
                    failureMessage = string.Format("Set Primary Users failed. {0}", ex.Message);
                    Log.Error("Set Primary Users failed", ex);
                }
            }

			var success = string.IsNullOrEmpty(failureMessage);
            if (success)
            {
                // On success the message field carries this confirmation text instead of staying
                // empty.
                failureMessage = "Device updated successfully";
            }
			return new JobResult(success, failureMessage);
		}
    }
}
