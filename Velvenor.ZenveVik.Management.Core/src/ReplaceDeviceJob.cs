/*
 * Runs a device replacement against the SCCM proxy as a job. Both device objects are deleted, the
 * device is added again from the job data, and then optional follow-up steps run. Only failures in
 * deleting or adding decide the outcome and end the job early. The All Systems refresh, collection
 * membership and primary user steps each log a warning on failure, and the job still reports
 * success. The result carries either the failure message or a fixed success text.
 */
namespace Velvenor.ZenveVik.Management.Core
{
    using System;
    using System.Linq;
    using Common;
    using Common.Jobs;
    using Sccm;

    /// <summary>
    /// Replaces the hardware of a device: the exchange device's object is deleted, and the device
    /// is recreated with the exchange device's Mac address and sm bios guid (collection memberships
    /// and primary users are recreated).
    /// </summary>
    public class ReplaceDeviceJob : AbstractJob
    {
        /// <summary>
        /// Log4net logger.
        /// </summary>
        private static readonly log4net.ILog Log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// The job data, stored in an instance variable for easy access.
        /// </summary>
        private ReplaceDeviceJobData jobData;

        /// <summary>
        /// Initializes a new instance of the <see cref="ReplaceDeviceJob" /> class.
        /// </summary>
        public ReplaceDeviceJob(int id, string scopeID, Guid transactionID, string userName, DateTime creationTime, ReplaceDeviceJobData jobData, string commandAfterSuccessJob, ResourceInfo allocatedResource)
            : base(id, scopeID, transactionID, userName, creationTime, JobType.ReplaceDevice, commandAfterSuccessJob, allocatedResource)
        {
            // The job data is kept as given and handed back by DoGetJobData.
            this.jobData = jobData;
        }

        protected override object DoGetJobData()
        {
            return this.jobData;
        }

        protected override JobResult DoExec(ISccmProxy sccmProxy)
        {
            string error = string.Empty;

            try
            {
                // The exchange device gives up its identifiers, so its object goes first.
                sccmProxy.DeleteDevice(this.jobData.ExchangeDeviceName);
                // Both deletions share one try block. If the exchange device cannot be deleted,
                // the named device is left in place and the add step is skipped.
                sccmProxy.DeleteDevice(this.jobData.DeviceName);
            }
            catch (System.Exception ex)
            {
                error = string.Format("Delete Device failed. {0}", ex.Message);

                Log.Error("Delete Device failed", ex);
            }

            if (string.IsNullOrEmpty(error))
            {
                try
                {
                    bool newObjectCreated;
                    // The device is added under DeviceName with the MAC address, SMBIOS GUID and
                    // variables from the job data. The newObjectCreated flag is received but not
                    // read.
                    sccmProxy.AddDevice(this.jobData.DeviceName, this.jobData.MacAddress, this.jobData.SMBiosGuid, this.jobData.DeviceVariableItems, out newObjectCreated);
                }
                catch (System.Exception ex)
                {
                    error = string.Format("Add Device failed. {0}", ex.Message);

                    Log.Error("Add Device failed", ex);
                }

                if (string.IsNullOrEmpty(error))
                {
                    if (this.jobData.RefreshAllSystemCollection)
                    {
                        try
                        {
                            // This step runs only when the job data asks for it, and its failure
                            // does not change the job result.
                            sccmProxy.RefreshCollection(sccmProxy.GetAllSystemsCollectionID, false);
                        }
                        catch (System.Exception ex)
                        {
                            Log.Warn("Refresh AllSystemsCollection failed", ex);
                        }
                    }

                    if (this.jobData.CollectionIDs != null)
                    {
                        try
                        {
                            // There is one proxy call per collection inside a single try, so the
                            // first failing collection stops the remaining ones from being added.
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

                    if (this.jobData.PrimaryUsers != null)
                    {
                        try
                        {
                            // Reconciles primary users: names that are wanted but missing are
                            // added, and names that are present but not wanted are removed. With
                            // current {a, b} and wanted {b, c}, the device gets c added and a
                            // removed.
                            var currentPrimaryUsers = sccmProxy.ListPrimaryUsers(this.jobData.DeviceName).Select(x => x.UniqueUserName);
                            var usersToAdd = this.jobData.PrimaryUsers.Except(currentPrimaryUsers);
                            var usersToDelete = currentPrimaryUsers.Except(this.jobData.PrimaryUsers);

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

            // error is empty only when both delete and add succeeded. It is then replaced with the
            // success text, so the result always carries a message.
            bool succeeded = string.IsNullOrEmpty(error);

            if (succeeded)
            {
                error = "Device replaced successfully";
            }

            return new JobResult(succeeded, error);
        }
    }
}
