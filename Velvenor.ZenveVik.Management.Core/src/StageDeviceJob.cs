/*
 * Stages one device by moving it between collections through an ISccmProxy. DoExec first removes
 * the device from an old collection, then adds it to the target collection, then may clear PXE and
 * remove it from a list of uninstall collections. Each step runs only if the one before succeeded.
 * The helpers turn their own exceptions into false plus a message; anything else thrown in DoExec
 * is logged and becomes a failed JobResult. StageDeviceJobData holds the inputs and is what
 * DoGetJobData returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using log4net;
using Velvenor.ZenveVik.Management.Common;
using Velvenor.ZenveVik.Management.Common.Jobs;
using Velvenor.ZenveVik.Management.Sccm;
using Newtonsoft.Json;

namespace Velvenor.ZenveVik.Management.Core
{
    public class StageDeviceJob : AbstractJob
    {
        #region Attributes
        private static readonly ILog Log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Set once in the constructor and read by every step of DoExec.
        /// </summary>
        private StageDeviceJobData jobData;
        #endregion
        #region Constructor
        /// <summary>
        /// The job type is fixed to StageDevice, so callers cannot pass one.
        /// </summary>
        public StageDeviceJob(int id, string scopeID, Guid transactionID, string userName, DateTime creationTime, StageDeviceJobData jobData, string commandAfterSuccessJob, ResourceInfo allocatedResource) : base(id, scopeID, transactionID, userName, creationTime, JobType.StageDevice, commandAfterSuccessJob, allocatedResource)
        {
            this.jobData = jobData;
        }
        #endregion
        #region Public methods
        protected override object DoGetJobData()
        {
            return jobData;
        }
        #endregion
        #region Protected methods
        protected override JobResult DoExec(ISccmProxy sccmProxy)
        {
            try
            {
                string errorMessage;
                // If the removal fails, nothing is added, and the removal's error text becomes the
                // result message.
                bool success = DeleteDeviceFromCollection(sccmProxy, jobData, out errorMessage);
                if (success)
                {
                    success = AddDeviceToCollection(sccmProxy, jobData, out errorMessage);
                    // These steps run only after a successful add. Their exceptions are not caught
                    // by the helpers, so they reach the outer catch and fail the whole job, even
                    // though the device is already in the target collection.
                    if (success && jobData.ClearPxe)
                    {
                        sccmProxy.ClearPxe(jobData.DeviceName);
                    }
                    // A null or empty list skips the loop. Each listed collection gets its own
                    // call with just this one device name.
                    if (success && jobData.UninstallCollectionIDs != null && jobData.UninstallCollectionIDs.Any())
                    {
                        foreach (string uninstallCollectionID in jobData.UninstallCollectionIDs)
                        {
                            sccmProxy.DeleteDevicesFromCollection(uninstallCollectionID, new[] { jobData.DeviceName });
                        }
                    }
                }
                // When the add returns false without throwing, errorMessage is still empty, so the
                // failed result carries an empty message.
                string message = success ? "Device added successfully to Collection" : errorMessage;
                return new JobResult(success, message);
            }
            catch (Exception e)
            {
                // The result message carries only the exception text; the full exception goes to
                // the log.
                string message = string.Format("Stage Device failed. {0}", e.Message);
                Log.Error("Stage Device failed", e);
                return new JobResult(false, message);
            }
        }
        /// <summary>
        /// Returns true without calling the proxy when there is no collection to remove from, or
        /// when it equals the add target (ordinal, case-sensitive string equality). This keeps the
        /// device from being pulled out of the collection it is about to join. Only an exception
        /// returns false.
        /// </summary>
        private static bool DeleteDeviceFromCollection(ISccmProxy sccmProxy, StageDeviceJobData jobData, out string errorMessage)
        {
            errorMessage = string.Empty;
            if (!string.IsNullOrEmpty(jobData.CollectionIDToRemove) && !jobData.CollectionIDToRemove.Equals(jobData.CollectionIDToAdd))
            {
                bool delete = false;
                try
                {
                    if (sccmProxy.CheckCollectionExists(jobData.CollectionIDToRemove))
                    {
                        sccmProxy.DeleteDevicesFromCollection(jobData.CollectionIDToRemove, new[] { jobData.DeviceName });
                    }
                    // Reached both after a deletion and when the collection does not exist, so a
                    // missing source collection counts as success.
                    delete = true;
                }
                catch (Exception e)
                {
                    errorMessage = "Delete Device from Collection failed";
                    Log.Error(errorMessage, e);
                }
                return delete;
            }
            return true;
        }
        /// <summary>
        /// The result is whatever the proxy's add returns. errorMessage is set only when the add
        /// throws.
        /// </summary>
        private static bool AddDeviceToCollection(ISccmProxy sccmProxy, StageDeviceJobData jobData, out string errorMessage)
        {
            errorMessage = string.Empty;
            bool add = false;
            try
            {
                add = sccmProxy.AddDevicesToCollection(jobData.CollectionIDToAdd, new[] { jobData.DeviceName });
                if (add)
                {
                    // The refresh runs only after a successful add, with false as its second
                    // argument. Its failure is only a warning and leaves add true.
                    try
                    {
                        sccmProxy.RefreshCollection(jobData.CollectionIDToAdd,false);
                    }
                    catch (Exception e)
                    {
                        Log.Warn("Refresh Collection failed", e);
                    }
                }
            }
            catch (Exception e)
            {
                errorMessage = "Add Device to Collection failed";
                Log.Error(errorMessage, e);
            }
            return add;
        }
        #endregion
    }
    /// <summary>
    /// Carries the input for one staging run. The Json attributes on the properties let them
    /// round-trip even though most setters are private.
    /// </summary>
    public class StageDeviceJobData
    {
        public StageDeviceJobData(string deviceName, string collectionIDToAdd, string collectionIDToRemove, bool clearPxe, ICollection<string> uninstallCollectionIDs)
        {
            DeviceName = deviceName;
            CollectionIDToAdd = collectionIDToAdd;
            CollectionIDToRemove = collectionIDToRemove;
            ClearPxe = clearPxe;
            UninstallCollectionIDs = uninstallCollectionIDs;
        }
        [JsonProperty]
        public string DeviceName { get; private set; }
        [JsonProperty]
        public string CollectionIDToAdd { get; private set; }
        [JsonProperty]
        public string CollectionIDToRemove { get; private set; }
        [JsonProperty]
        public bool ClearPxe { get; private set; }
        [JsonProperty]
        public ICollection<string> UninstallCollectionIDs { get; set; }
    }
}
