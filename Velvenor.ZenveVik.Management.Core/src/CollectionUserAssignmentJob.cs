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
    /// Moves a set of user resources between the install and uninstall collections of a software
    /// item, according to the requested action.
    /// </summary>
    public class CollectionUserAssignmentJob : AbstractJob
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private CollectionUserAssignmentJobData jobData;

        public CollectionUserAssignmentJob(
            int id,
            string scopeID,
            Guid transactionID,
            string userName,
            DateTime creationTime,
            CollectionUserAssignmentJobData jobData,
            string commandAfterSuccessJob,
            ResourceInfo allocatedResource
        )
            : base(
                id,
                scopeID,
                transactionID,
                userName, creationTime,
                JobType.CollectionUserAssignment,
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

        /// <summary>
        /// Every failure is returned as a JobResult rather than thrown, including exceptions from
        /// the proxy.
        /// </summary>
        protected override JobResult DoExec(Sccm.ISccmProxy sccmProxy)
        {
            JobResult jobResult;

            switch (jobData.SoftwareAction)
            {
                case Common.Software.SoftwareAction.Install:
                    try
                    {
                        bool isSuccess = false;
                        bool hasInstallCollID = !string.IsNullOrEmpty(jobData.InstallCollectionID);
                        bool hasUninstallCollID = !string.IsNullOrEmpty(jobData.UninstallCollectionID);

                        // When neither collection ID is set, nothing runs and isSuccess stays
                        // false, so the job reports failure.
                        if (hasInstallCollID || hasUninstallCollID)
                        {
                            if (hasInstallCollID && hasUninstallCollID)
                            {
                                // Users are added to the target collection first, and removal from
                                // the opposite collection runs only after a successful add. This
                                // means a failure never leaves the users in neither collection.
                                // The result of the removal is ignored.
                                isSuccess = sccmProxy.AddUsersToCollection(jobData.InstallCollectionID, jobData.ResourceIDs.ToArray());

                                if (isSuccess)
                                    sccmProxy.DeleteUsersFromCollection(jobData.UninstallCollectionID, jobData.ResourceIDs.ToArray());
                            }
                            else if (hasInstallCollID)
                            {
                                isSuccess = sccmProxy.AddUsersToCollection(jobData.InstallCollectionID, jobData.ResourceIDs.ToArray());
                            }
                            else
                            {
                                // With only the uninstall collection known, an Install consists of
                                // removing the users from it.
                                isSuccess = sccmProxy.DeleteUsersFromCollection(jobData.UninstallCollectionID, jobData.ResourceIDs.ToArray());
                            }
                        }

                        var strMessage = isSuccess ? "SoftwareAction Install completed successfully" :
                                "Complete SoftwareAction Install failed";
                        jobResult = new JobResult(isSuccess, strMessage);
                    }
                    catch (Exception ex)
                    {
                        string strMessage = string.Format("Complete SoftwareAction Install failed. {0}", ex);
                        jobResult = new JobResult(false, strMessage);
                    }

                    break;
                case Common.Software.SoftwareAction.Uninstall:
                    try
                    {
                        bool isSuccess = false;
                        bool hasUninstallCollID = !string.IsNullOrEmpty(jobData.UninstallCollectionID);
                        bool hasInstallCollID = !string.IsNullOrEmpty(jobData.InstallCollectionID);

                        if (hasUninstallCollID || hasInstallCollID)
                        {
                            if (hasUninstallCollID && hasInstallCollID)
                            {
                                // This mirrors Install: users are added to the uninstall
                                // collection, then removed from the install collection only if the
                                // add succeeded.
                                isSuccess = sccmProxy.AddUsersToCollection(jobData.UninstallCollectionID, jobData.ResourceIDs.ToArray());

                                if (isSuccess)
                                    sccmProxy.DeleteUsersFromCollection(jobData.InstallCollectionID, jobData.ResourceIDs.ToArray());
                            }
                            else if (hasUninstallCollID)
                            {
                                isSuccess = sccmProxy.AddUsersToCollection(jobData.UninstallCollectionID, jobData.ResourceIDs.ToArray());
                            }
                            else
                            {
                                // With only the install collection known, an Uninstall consists of
                                // removing the users from it.
                                isSuccess = sccmProxy.DeleteUsersFromCollection(jobData.InstallCollectionID, jobData.ResourceIDs.ToArray());
                            }
                        }

                        var strMessage = isSuccess == true ? "SoftwareAction Uninstall completed successfully" :
                                "Complete SoftwareAction Uninstall failed";
                        jobResult = new JobResult(isSuccess, strMessage);
                    }
                    catch (Exception ex)
                    {
                        string strMessage = string.Format("Complete SoftwareAction Uninstall failed. {0}", ex);
                        jobResult = new JobResult(false, strMessage);
                    }
                    break;
                default:
                    // An unsupported action returns failure directly, without contacting SCCM.
                    return new JobResult(false, string.Format("Unknown SoftwareAction '{0}'", jobData.SoftwareAction));
            }

            return jobResult;
        }
    }

    /// <summary>
    /// Serialized with Json.NET through JsonProperty, so the private setters are filled when the
    /// job data is read back. Renaming a property would break previously stored job data.
    /// </summary>
    public class CollectionUserAssignmentJobData
    {
        public CollectionUserAssignmentJobData(
            Common.Software.SoftwareAction softwareAction,
            string installCollectionID,
            string uninstallCollectionID,
            IEnumerable<int> resourceIDs
        )
        {
            SoftwareAction = softwareAction;
            InstallCollectionID = installCollectionID;
            UninstallCollectionID = uninstallCollectionID;
            ResourceIDs = resourceIDs;
        }

        [JsonProperty]
        public Common.Software.SoftwareAction SoftwareAction { get; private set; }

        [JsonProperty]
        public string InstallCollectionID { get; private set; }

        [JsonProperty]
        public string UninstallCollectionID { get; private set; }

        [JsonProperty]
        public IEnumerable<int> ResourceIDs { get; private set; }
    }
}
