namespace Velvenor.ZenveVik.Management.Core
{
    using System.Linq;
    using Common.Jobs;
    using Sccm;

    /// <summary>
    /// Modifies the Mac address and or the sm bios guid of a device (by deleting and recreating the device and recreate collection memberships).
    /// </summary>
    public class ModifyMacGuidDeviceJob : AbstractJob
    {
        /// <summary>
        /// Log4net logger.
        /// </summary>
        private static readonly log4net.ILog Log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// The job data, stored in an instance variable for easy access.
        /// </summary>
        /// <value>
        /// The job data.
        /// </value>
        private ModifyMacGuidDeviceJobData jobData;

        /// <summary>
        /// Initializes a new instance of the <see cref="ModifyMacGuidDeviceJob" /> class.
        /// </summary>
        /// <param name="id">The job ID.</param>
        /// <param name="scopeID">The job scope ID.</param>
        /// <param name="transactionID">The transaction ID.</param>
        /// <param name="userName">The user name.</param>
        /// <param name="creationTime">The creation time.</param>
        /// <param name="jobData">The job data.</param>
        /// <param name="commandAfterSuccessJob">The command to enqueue when this job suceeded.</param>
        /// <param name="allocatedResource">The allocated resource.</param>
        public ModifyMacGuidDeviceJob(int id, string scopeID, System.Guid transactionID, string userName, System.DateTime creationTime, ModifyMacGuidDeviceJobData jobData, string commandAfterSuccessJob, Common.ResourceInfo allocatedResource)
            : base(id, scopeID, transactionID, userName, creationTime, Common.Jobs.JobType.ModifyMacGuidDevice, commandAfterSuccessJob, allocatedResource)
        {
            // Kept as-is so that DoGetJobData returns the same object for persistence that DoExec
            // later reads.
            this.jobData = jobData;
        }

        /// <summary>
        /// Returns the job data, should be called internally when a job is persisted.
        /// </summary>
        /// <returns>The job data.</returns>
        protected override object DoGetJobData()
        {
            return this.jobData;
        }

        /// <summary>
        /// Executes the job. This method is called internally.
        /// </summary>
        /// <param name="sccmProxy">The SCCM proxy. Is <c>null</c> when the destination service is unreachable.</param>
        /// <returns>
        /// The job result.
        /// </returns>
        protected override JobResult DoExec(ISccmProxy sccmProxy)
        {
            // An empty error string means success so far; each later step runs only while it stays
            // empty.
            string error = string.Empty;

            // Delete the device (using object name).
            try
            {
                // Runs with no null check, so a null proxy surfaces as an exception caught below
                // and reported as a failed delete.
                sccmProxy.DeleteDevice(this.jobData.DeviceName);
            }
            catch (System.Exception ex)
            {
                error = string.Format("Delete Device failed. {0}", ex.Message);

                Log.Error("Delete Device failed", ex);
            }

            // Add the device and set the new mac address and/or smbios guid. Get the key of the device processed.
            if (string.IsNullOrEmpty(error))
            {
                // The device is re-created only when the delete succeeded, so a failed delete
                // never leaves two objects with the same name.
                try
                {
                    // Whether a new object was created is not used; the job succeeds either way.
                    bool newObjectCreated;
                    sccmProxy.AddDevice(this.jobData.DeviceName, this.jobData.MacAddress, this.jobData.SMBiosGuid, this.jobData.DeviceVariableItems, out newObjectCreated);
                }
                catch (System.Exception ex)
                {
                    error = string.Format("Add Device failed. {0}", ex.Message);

                    Log.Error("Add Device failed", ex);
                }

                // Refresh AllSystemsCollection (ignore failures here).
                if (string.IsNullOrEmpty(error))
                {
                    // Only a failed add fails the job; the refresh, memberships and primary users
                    // below are best effort and only log warnings.
                    if (this.jobData.RefreshAllSystemCollection)
                    {
                        try
                        {
                            var coll = sccmProxy.GetAllSystemsCollectionID;
                            sccmProxy.RefreshCollection(coll, false);
                        }
                        catch (System.Exception ex)
                        {
                            Log.Warn("Refresh AllSystemsCollection failed", ex);
                        }
                    }

                    // Set collection memberships (ignore failures here).
                    if (this.jobData.CollectionIDs != null)
                    {
                        // One try covers the whole loop, so the first failing collection skips all
                        // remaining ones.
                        try
                        {
                            foreach (var collectionID in this.jobData.CollectionIDs)
                            {
                                sccmProxy.AddDevicesToCollection(collectionID, new string[] { this.jobData.DeviceName });
                            }
                        }
                        catch (System.Exception ex)
                        {
                            Log.Warn("Set Collection Memberships failed", ex);
                        }
                    }

                    // Set PrimaryUsers (ignore failures here).
                    if (this.jobData.PrimaryUsers != null)
                    {
                        try
                        {
                            // Fetch current primary users and get the ones to add and to remove.
                            var currentPrimaryUsers = sccmProxy.ListPrimaryUsers(this.jobData.DeviceName).Select(x => x.UniqueUserName);
                            // With an empty PrimaryUsers list, every current primary user is
                            // removed, whereas a null list leaves them untouched.
                            var usersToAdd = this.jobData.PrimaryUsers.Except(currentPrimaryUsers);
                            var usersToDelete = currentPrimaryUsers.Except(this.jobData.PrimaryUsers);

                            // Users are added before stale ones are deleted; if adding throws, the
                            // delete is skipped.
                            sccmProxy.AddPrimaryUsers(this.jobData.DeviceName, usersToAdd.ToArray());
                            sccmProxy.DeletePrimaryUsers(this.jobData.DeviceName, usersToDelete.ToArray());
                        }
                        catch (System.Exception ex)
                        {
                            Log.Warn("Set Primary Users failed", ex);
                        }
                    }
                }
            }

            // Construct the result to return
            bool succeeded = string.IsNullOrEmpty(error);

            // The success text matches the Logger text for ModifiyDeviceMacGuid.
            if (succeeded)
            {
                error = "MacAddress and/or SMBiosGuid modified successfully";
            }

            return new JobResult(succeeded, error);
        }
    }
}
