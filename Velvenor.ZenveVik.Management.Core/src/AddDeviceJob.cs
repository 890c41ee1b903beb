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
    /// Adds a device, or adopts one that already exists, then sets collections and primary users. A
    /// device this job created is deleted again if a later step fails.
    /// </summary>
    public class AddDeviceJob : AbstractJob
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private AddDeviceJobData jobData;

        public AddDeviceJob(int id, string scopeID, Guid transactionID, string userName, DateTime creationTime, AddDeviceJobData jobData, string commandAfterSuccessJob, ResourceInfo allocatedResource)
            :base(id, scopeID, transactionID, userName, creationTime, JobType.AddDevice, commandAfterSuccessJob, allocatedResource)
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
            var sccmDeviceCreated = false;

            //Create Device
            try
            {
                // The out flag is true only when a new device was created; false means an existing
                // device was found and is reused.
                sccmProxy.AddDevice(jobData.DeviceName, jobData.MacAddress, jobData.SMBiosGuid, jobData.DeviceVariableItems, out sccmDeviceCreated);
            }
            catch (Exception ex)
            {
                message = string.Format("Add Device failed. {0}", ex.Message);
                Log.Error("Add Device failed", ex);
            }

            if (string.IsNullOrEmpty(message))
            {
                if (sccmDeviceCreated)
                {
                    // A refresh failure is only a warning and does not fail the job.
                    if (jobData.RefreshAllSystemCollection)
                    {
                        try
                        {
                            sccmProxy.RefreshCollection(sccmProxy.GetAllSystemsCollectionID, false);
                        }
                        catch(Exception ex)
                        {
                            Log.Warn("Refresh AllSystemsCollection failed", ex);
                        }
                    }

                    try
                    {
                        // Both a non-null list and the Handle flag are needed; otherwise
                        // collections are left as they are.
                        if (jobData.CollectionIDs != null && jobData.HandleCollectionIDs)
                        {
                            foreach (var collectionID in jobData.CollectionIDs)
                            {
                                sccmProxy.AddDevicesToCollection(collectionID, new string[] { jobData.DeviceName });
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        message = string.Format("Set Collection Memberships failed. {0}", ex.Message);
                        Log.Error("Set Collection Memberships failed", ex);
                    }

                    if (string.IsNullOrEmpty(message))
                    {
                        try
                        {
                            // Skipped when collection membership already failed. With the flag
                            // set, an empty list removes every current primary user.
                            if (jobData.PrimaryUsers != null && jobData.HandlePrimaryUsers)
                            {
                                // Lazy query: each Except enumerates it again, so ListPrimaryUsers
                                // runs once per ToArray.
                                var currentPrimaryUsers = sccmProxy.ListPrimaryUsers(jobData.DeviceName).Select(x => x.UniqueUserName);
                                var pusToAdd = jobData.PrimaryUsers.Except(currentPrimaryUsers);
                                var pusToDelete = currentPrimaryUsers.Except(jobData.PrimaryUsers);
                                sccmProxy.AddPrimaryUsers(jobData.DeviceName, pusToAdd.ToArray());
                                sccmProxy.DeletePrimaryUsers(jobData.DeviceName, pusToDelete.ToArray());
                            }
                        }
                        catch (Exception ex)
                        {
                            message = string.Format("Set Primary Users failed. {0}", ex.Message);
                            Log.Error("Set Primary Users failed", ex);
                        }
                    }
                    // Rollback applies only to a device this job created. A failed delete is just
                    // logged, and the job still reports the earlier error.
                    if(!string.IsNullOrEmpty(message))
                    {
                        //Delete the created SCCM Device on error
                        try
                        {
                            sccmProxy.DeleteDevice(jobData.DeviceName);
                        }
                        catch (Exception ex)
                        {
                            Log.Warn("Delete Device failed", ex);
                        }
                    }
                }
                else
                {
                    //The Device object was already created on CM, we are fetching it
                    //Updating collectionIDs
                    try
                    {
                        // An existing device is never deleted on failure, so partial changes
                        // remain.
                        if (jobData.CollectionIDs != null && jobData.HandleCollectionIDs)
                        {
                            foreach (var collectionID in jobData.CollectionIDs)
                            {
                                sccmProxy.AddDevicesToCollection(collectionID, new string[] { jobData.DeviceName });
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        message = string.Format("Set Collection Memberships failed. {0}", ex.Message);
                        Log.Error("Set Collection Memberships failed", ex);
                    }

                    //Updating primary users
                    if (string.IsNullOrEmpty(message))
                    {
                        try
                        {
                            if (jobData.PrimaryUsers != null && jobData.HandlePrimaryUsers)
                            {
                                var currentPrimaryUsers = sccmProxy.ListPrimaryUsers(jobData.DeviceName).Select(x => x.UniqueUserName);
                                var pusToAdd = jobData.PrimaryUsers.Except(currentPrimaryUsers);
                                var pusToDelete = currentPrimaryUsers.Except(jobData.PrimaryUsers);

                                sccmProxy.AddPrimaryUsers(jobData.DeviceName, pusToAdd.ToArray());
                                sccmProxy.DeletePrimaryUsers(jobData.DeviceName, pusToDelete.ToArray());
                            }
                        }
                        catch (Exception ex)
                        {
                            message = string.Format("Set Primary Users failed. {0}", ex.Message);
                            Log.Error("Set Primary Users failed", ex);
                        }
                    }
                }
            }

            var success = string.IsNullOrEmpty(message);
            if (success)
            {
                // Success text depends on whether the device was created or only associated.
                message = sccmDeviceCreated ? "Device added successfully" : "Device associated successfully"; // Marks if device is added or is associated
            }

            // The content is attached even on failure, so callers can see whether a device was
            // created.
            var jobResultContent = new AddDeviceJobContent(sccmDeviceCreated);
            return new JobResult(success, message, jobResultContent);
        }
    }
}
