/*
 * Manages software assignment for devices and users against an SCCM proxy and a local database.
 * Callers request collection assignments, which are stored as pending SoftwareAssignmentState rows
 * and turned into jobs published through OnNewJob; CompleteJob later deletes those rows on success
 * or marks them Error on failure. Read methods ask SCCM for user–device relations and deployment
 * states and filter them by the caller's permission profiles, and SoftwareCollectionType rows can
 * be listed, added, updated and deleted. While the module is enabled, a background thread
 * repeatedly pulls all application deployment states from SCCM, counts them per device and per
 * user–device pair, and replaces the SoftwareDeploymentState table with those totals. Methods that
 * touch the database open their own context from the stored connection string, except DeleteState,
 * which works in the caller's context.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.Entity;
using System.Reflection;
using System.Security.Principal;
using System.Threading;
using System.Threading.Tasks;
using System.ComponentModel.DataAnnotations;

using log4net;
using Newtonsoft.Json;

using Velvenor.ZenveVik.Management.Common;
using Velvenor.ZenveVik.Management.Common.Jobs;
using Velvenor.ZenveVik.Management.Common.Permissions;
using Velvenor.ZenveVik.Management.Common.Software;
using Velvenor.ZenveVik.Management.Common.Users;
using Velvenor.ZenveVik.Management.DataAccess;
using Velvenor.ZenveVik.Management.Sccm;
using UserDeviceRelation = Velvenor.ZenveVik.Management.Common.Software.UserDeviceRelation;
using SoftwareDeploymentState = Velvenor.ZenveVik.Management.Common.Software.SoftwareDeploymentState;
using SoftwareAssignmentState = Velvenor.ZenveVik.Management.Common.Software.SoftwareAssignmentState;
using SoftwareCollectionType = Velvenor.ZenveVik.Management.Common.Software.SoftwareCollectionType;
using ResourceType = Velvenor.ZenveVik.Management.Common.ResourceType;

namespace Velvenor.ZenveVik.Management.Core
{
    /// <summary>
    /// Built on Module, whose DoDispose and DoSetEnabled overrides here stop and start the refresh
    /// thread. Public methods that take a WindowsIdentity check access first. In most of them,
    /// unexpected exceptions become EcmServerException codes, while EcmServerException instances
    /// raised inside pass through unchanged.
    /// </summary>
    internal class SoftwareManager : Module, ISoftwareManagerInternal, IDisposable, ISoftwareCollectionTypeReader
    {
        /// <summary>
        /// Connection string used to create a fresh ZenveVikEntities context inside each
        /// database-touching method; no context is kept between calls.
        /// </summary>
        private readonly string dbConnection;
        /// <summary>
        /// Supplies CheckInterval, the number of seconds the refresh thread waits between cycles.
        /// </summary>
        private readonly SoftwareManagerConfig softwareManagerConfig;
        /// <summary>
        /// Each use casts it to ISccmSoftwareManager before calling, for relation, deployment-state
        /// and deployment-type queries.
        /// </summary>
        private readonly ISccmProxy sccmProxy;
        /// <summary>
        /// Writes audit entries for deletes, resets and collection updates; it is separate from the
        /// static log4net Log used for diagnostics.
        /// </summary>
        private readonly ILoggerInternal logger;
        /// <summary>
        /// Resolves permission profiles for an identity, checks device and user context against
        /// them, and supplies the per-profile assignment limits.
        /// </summary>
        private readonly IPermissionManagerInternal permissionManager;
        /// <summary>
        /// Used both to resolve a user when resetting a user assignment and to drop relations that
        /// point to users not in the caller's user list.
        /// </summary>
        private readonly IUserInfoReader userInfoReader;
        /// <summary>
        /// Builds the result of GetSoftwareState from a resource and its primary relations.
        /// </summary>
        private readonly ISoftwareStateFactory softwareStateFactory;

        /// <summary>
        /// Exists only while Start runs: the worker sets it once it is running, after which Start
        /// disposes it and clears the field.
        /// </summary>
        private ManualResetEvent eventStarted;
        /// <summary>
        /// Set by Stop and polled by the worker loop after each cycle and every half second while
        /// it waits.
        /// </summary>
        private bool terminated;
        /// <summary>
        /// Null whenever the refresh loop is not running; Start and Stop use it as the running
        /// flag, so repeated calls do nothing.
        /// </summary>
        private Thread thread;

        /// <summary>
        /// Rejects a null for any dependency with ArgumentNullException and leaves the refresh
        /// thread stopped until the module is enabled.
        /// </summary>
        public SoftwareManager(string dbConnection, SoftwareManagerConfig softwareManagerConfig
            , ISccmProxy sccmProxy
            , ILoggerInternal logger, IPermissionManagerInternal permissionManager
            , IUserInfoReader userInfoReader, ISoftwareStateFactory softwareStateFactory)
 {
            if (dbConnection == null)
            {
                throw new ArgumentNullException("dbConnection");
            }

            if (softwareManagerConfig == null)
            {
                throw new ArgumentNullException("softwareManagerConfig");
            }

            if (sccmProxy == null)
            {
                throw new ArgumentNullException("sccmProxy");
            }

            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }

            if (permissionManager == null)
            {
                throw new ArgumentNullException("permissionManager");
            }

            if (userInfoReader == null)
            {
                throw new ArgumentNullException("userInfoReader");
            }

            if (softwareStateFactory == null)
                throw new ArgumentNullException("softwareStateFactory");

            this.dbConnection = dbConnection;
            this.softwareManagerConfig = softwareManagerConfig;
            this.sccmProxy = sccmProxy;
            this.logger = logger;
            this.permissionManager = permissionManager;
            this.userInfoReader = userInfoReader;
            this.softwareStateFactory = softwareStateFactory;

            eventStarted = null;
            terminated = false;
            thread = null;
        }

        /// <summary>
        /// Raised with an array of new jobs: from a background task after UpdateSoftwareCollections
        /// saves, and on the calling thread after ResetSoftwareAssignmentState saves. Both callers
        /// skip it when no handler is attached.
        /// </summary>
        public event NewJobHandler OnNewJob;

        /// <summary>
        /// Marks every assignment row of the given device for removal in the caller's context
        /// without calling SaveChanges, so the deletes only reach the database when the caller
        /// saves that context.
        /// </summary>
        public void DeleteState(int deviceID, ZenveVikEntities context)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            // The columns are integers, so the enum is cast to match the stored ResourceType
            // value.
            var entities = context.SoftwareAssignmentState
                .Where(x => x.ResourceType == (int)ResourceType.Device && x.ResourceID == deviceID);

            foreach (var entity in entities)
            {
                context.SoftwareAssignmentState.Remove(entity);
            }
        }

        /// <summary>
        /// Entry point for finished jobs: dispatches on JobType to update the assignment rows the
        /// job was created for. Any other job type is ignored without error.
        /// </summary>
        public void CompleteJob(JobResult jobResult, AbstractJob job)
        {
            if (job == null)
                throw new ArgumentNullException("job");

            if (jobResult == null)
                throw new ArgumentNullException("jobResult");

            switch (job.JobType)
            {
                case JobType.CollectionAssignment:
                    CompleteCollectionAssignmentJob(job, jobResult);
                    break;
                case JobType.CollectionUserAssignment:
                    CompleteCollectionUserAssignmentJob(job, jobResult);
                    break;
            }
        }

        /// <summary>
        /// Delegates to the protected virtual DoCreateSoftwareSummaryState, which a subclass may
        /// override.
        /// </summary>
        public SoftwareSummaryState CreateSoftwareSummaryState(int deploymentState, int assignmentState)
        {
            return DoCreateSoftwareSummaryState(deploymentState, assignmentState);
        }

        /// <summary>
        /// Checks access to the resource, collects its primary user–device relations and hands them
        /// to the state factory. EcmServerException, including ACCESS_DENIED, is rethrown as is;
        /// anything else, such as a null resourceInfo, becomes GET_SOFTWARE_STATE_FAILED.
        /// </summary>
        public SoftwareStateInfo GetSoftwareState(ResourceInfo resourceInfo, WindowsIdentity identity)
        {
            try
            {
                Log.Debug("GetSoftwareState");

                AssertResourceAccess("GetSoftwareState", identity, resourceInfo.ResourceType, resourceInfo.ResourceID);

                // ListUserDeviceRelations repeats the access check and applies the permission
                // filter. Only primary relations are kept, reduced to device name and user
                // resource ID, and the projection stays lazy until the factory enumerates it.
                var primaryRelations = ListUserDeviceRelations(resourceInfo, identity)
                    .Where(x => x.IsPrimaryRelation).Select(x => new UserDeviceRelationInfo
                    {
                        DeviceName = x.DeviceName,
                        UserResourceID = x.UserResourceID
                    });

                var softwareState = softwareStateFactory.CreateSoftwareState(
                    resourceInfo, primaryRelations);

                Log.Debug("GetSoftwareState done");

                return softwareState;
            }
            catch (EcmServerException ex)
            {
                Log.Error("GetSoftwareState failed", ex);
                throw;
            }
            catch (Exception ex)
            {
                Log.Error("GetSoftwareState failed", ex);
                throw new EcmServerException("GET_SOFTWARE_STATE_FAILED", ex);
            }
        }

        /// <summary>
        /// Records a batch of collection assignments as pending rows sharing one new transaction
        /// GUID and builds one job per group of identical assignments. After a save that writes
        /// rows, it publishes the jobs and audit entries on a background task. The access and limit
        /// checks run before the try block, so their exceptions are not wrapped.
        /// </summary>
        public void UpdateSoftwareCollections(IEnumerable<SoftwareCollectionAssignment> softwareCollectionAssignments,
            WindowsIdentity identity)
        {
            if (softwareCollectionAssignments == null)
            {
                throw new ArgumentNullException("softwareCollectionAssignments");
            }

            if (identity == null)
            {
                throw new ArgumentNullException("identity is null or empty");
            }

            Log.Debug("UpdateSoftwareCollections");

            // Checks all distinct devices and users of the batch together through the bulk
            // AssertResourceAccess overload.
            AssertResourceAccess("UpdateSoftwareCollections", identity,
                softwareCollectionAssignments.Select(x => x.ResourceInfo));

            // Throws when the batch touches more distinct devices or users than the caller's
            // profile allows; nothing has been written at that point.
            AssertSoftwareLimitations(softwareCollectionAssignments, identity);

            try
            {
                using (var context = new ZenveVikEntities(dbConnection))
                {
                    // Turning off change detection and validation keeps the many Add calls below
                    // cheap; entities passed to Add are still tracked as added.
                    context.Configuration.AutoDetectChangesEnabled = false;
                    context.Configuration.ValidateOnSaveEnabled = false;

                    IEnumerable<AbstractJob> jobs = null;
                    var logItems = new List<Tuple<int, string, List<SoftwareAssignmentLogData>>>();                

                    // Every row and job of this call carries this GUID, and CompleteJob later
                    // finds the rows again by it.
                    var transactionID = Guid.NewGuid();
                    var creationTime = DateTime.UtcNow;

                    // One audit item is built per resource group, holding that resource's ID, its
                    // name and its list of assignments.
                    foreach (var grp in softwareCollectionAssignments.GroupBy(x => x.ResourceInfo))
                    {
                        var logData = new List<SoftwareAssignmentLogData>();

                        foreach (var collectionAssignment in grp)
                        {
                            // Rows start as Pending with no error; CompleteJob removes them on
                            // success or sets them to Error.
                            var entity = new DataAccess.SoftwareAssignmentState()
                            {
                                ResourceID = collectionAssignment.ResourceInfo.ResourceID,
                                ResourceType = (int)collectionAssignment.ResourceInfo.ResourceType,
                                SoftwareAction = (int)collectionAssignment.SoftwareAction,
                                SoftwareLabel = collectionAssignment.SoftwareLabel,
                                SoftwareKeyDisplayName = collectionAssignment.SoftwareKeyDisplayName,
                                InstallCollectionID = collectionAssignment.InstallCollectionID,
                                UninstallCollectionID = collectionAssignment.UninstallCollectionID,
                                SoftwareAssignmentGuid = transactionID,
                                State = (int)SoftwareAssignmentStateEnum.Pending,
                                ErrorMessage = null,
                                ErrorArgument = null
                            };

                            context.SoftwareAssignmentState.Add(entity);

                            var assignmentLogData = new SoftwareAssignmentLogData()
                            {
                                SoftwareAction = collectionAssignment.SoftwareAction,
                                SoftwareLabel = collectionAssignment.SoftwareLabel,
                                SoftwareKeyDisplayName = collectionAssignment.SoftwareKeyDisplayName,
                                InstallCollectionID = collectionAssignment.InstallCollectionID,
                                UninstallCollectionID = collectionAssignment.UninstallCollectionID
                            };

                            logData.Add(assignmentLogData);
                        }

                        logItems.Add(Tuple.Create(grp.Key.ResourceID, grp.Key.ResourceName, logData));
                    }

                    // Jobs are built before saving but are only published if the save writes rows.
                    jobs = CreateCollectionAssignmentJobs(transactionID, identity.Name, creationTime, softwareCollectionAssignments);

                    // An empty batch adds nothing, so SaveChanges returns 0 and no jobs or audit
                    // entries are produced.
                    var result = context.SaveChanges();
                    if (result > 0)
                    {
                        // fire and forget
                        Action task = () => {

                            CompleteUpdateSoftwareCollections(jobs, identity.Name, logItems);
                        };

                        // The task is not awaited, so this method returns once the rows are saved.
                        // CompleteUpdateSoftwareCollections logs its own failures instead of
                        // throwing.
                        var fireForgetTask = Task.Factory.StartNew(task);
                    }

                    Log.DebugFormat("UpdateSoftwareCollections done, Count='{0}'", softwareCollectionAssignments.Count());
                }
            }
            catch (EcmServerException ex)
            {
                Log.Error("UpdateSoftwareCollections failed", ex);
                throw;
            }
            catch (Exception ex)
            {
                Log.Error("UpdateSoftwareCollections failed", ex);
                throw new EcmServerException("UPDATE_SOFTWARE_COLLECTIONS_FAILED", ex);
            }
        }

        /// <summary>
        /// Returns the user–device relations SCCM knows for a user or device, joined to local
        /// Device rows and filtered by the caller's permissions. Group and other resource types get
        /// an empty list without any access check.
        /// </summary>
        public ICollection<UserDeviceRelation> ListUserDeviceRelations(ResourceInfo resourceInfo, WindowsIdentity identity)
        {
            if (resourceInfo == null)
            {
                throw new ArgumentNullException("resourceInfo");
            }

            if (identity == null)
            {
                throw new ArgumentNullException("identity");
            }

            if (resourceInfo.ResourceType != ResourceType.User && resourceInfo.ResourceType != ResourceType.Device)
            {
                return new List<UserDeviceRelation>();
            }

            Log.DebugFormat("ListUserDeviceRelations, {0}", resourceInfo);

            AssertResourceAccess("ListUserDeviceRelations", identity, resourceInfo.ResourceType, resourceInfo.ResourceID);

            try
            {
                IEnumerable<UserDeviceRelationItem> sccmRelations = null;

                // A user is looked up by user name and a device by device name, both taken from
                // resourceInfo.ResourceName.
                if (resourceInfo.ResourceType == ResourceType.User)
                {
                    sccmRelations = (sccmProxy as ISccmSoftwareManager).
                        ListUserDeviceRelationsByUserName(resourceInfo.ResourceName);
                }
                else
                {
                    sccmRelations = (sccmProxy as ISccmSoftwareManager).
                        ListUserDeviceRelationsByDeviceName(resourceInfo.ResourceName);
                }

                List<UserDeviceRelation> userDeviceRelations;

                // An empty SCCM answer skips opening a context and yields an empty list, which
                // still goes through the permission filter below.
                if (sccmRelations.Any()) 
                {
                    using (var context = new ZenveVikEntities(dbConnection))
                    {
                        // The outer sequence is an in-memory enumerable, so this is a
                        // LINQ-to-Objects join that reads all Device rows and matches names
                        // ignoring case. Relations whose device has no Device row are dropped.
                        // Example: the SCCM name pc01 joins a Device row named PC01 and takes that
                        // row's ID.
                        userDeviceRelations = sccmRelations.Join(context.Device,
                            r => r.DeviceName, d => d.Name,
                            (r, d) => new UserDeviceRelation
                            {
                                DeviceID = d.ID,
                                DeviceName = d.Name,
                                UserResourceID = r.UserID,
                                UserName = r.UserName,
                                UserDisplayName = r.UserDisplayName,
                                IsPrimaryRelation = r.IsPrimaryRelation
                            }, StringComparer.InvariantCultureIgnoreCase).ToList();
                    }
                }
                else
                {
                    userDeviceRelations = new List<UserDeviceRelation>();
                }

                // #1 filter out UserDeviceRelations, def. by database-stored permissions
                userDeviceRelations = ListPermittedUserDeviceRelations(userDeviceRelations, identity);

                Log.DebugFormat("ListUserDeviceRelations done, Count='{0}'", userDeviceRelations.Count());
                return userDeviceRelations;
            }
            catch (Exception ex)
            {
                // Every failure inside the try, including an EcmServerException, is reported as
                // LIST_USER_DEVICE_RELATIONS_FAILED.
                Log.Error("ListUserDeviceRelations failed", ex);
                throw new EcmServerException("LIST_USER_DEVICE_RELATIONS_FAILED", ex);
            }
        }

        /// <summary>
        /// Lists SCCM application deployment states for one relation. It first checks access to the
        /// relation's device and, for a user ID above zero, to its user.
        /// </summary>
        public ICollection<SoftwareDeploymentState> ListSoftwareDeploymentStates(
            UserDeviceRelation userDeviceRelation, WindowsIdentity identity)
        {
            if (userDeviceRelation == null)
            {
                throw new ArgumentNullException("userDeviceRelation");
            }

            if (identity == null)
            {
                throw new ArgumentNullException("identity");
            }

            AssertUserDeviceRelationAccess("ListSoftwareDeploymentStates", identity, userDeviceRelation);

            try
            {
                Log.DebugFormat("ListSoftwareDeploymentStates, {0}", userDeviceRelation);

                IEnumerable<SoftwareDeploymentDetailStateItem> sccmApplicationDeploymentStates = null;

                // With a user name, the query covers that user on that device and passes the
                // primary flag; without one, only device deployments are requested.
                if (!string.IsNullOrEmpty(userDeviceRelation.UserName))
                {
                    sccmApplicationDeploymentStates = (sccmProxy as ISccmSoftwareManager).
                        ListSoftwareDeploymentDetailStates(userDeviceRelation.DeviceName, userDeviceRelation.UserName,
                        userDeviceRelation.IsPrimaryRelation);
                }
                else
                {
                    sccmApplicationDeploymentStates = (sccmProxy as ISccmSoftwareManager).
                        ListSoftwareDeploymentDetailStates(userDeviceRelation.DeviceName);
                }

                // Entries without an application enforcement state are dropped before conversion.
                sccmApplicationDeploymentStates = sccmApplicationDeploymentStates.Where(x => x.ApplicationEnforcementState.HasValue);

                var softwareDeploymentStates = new List<SoftwareDeploymentState>();

                foreach (var state in sccmApplicationDeploymentStates)
                {
                    // Throws ArgumentException for an unparsable DeploymentIntent, which the catch
                    // below turns into LIST_SOFTWARE_DEPLOYMENT_STATES_FAILED for the whole call.
                    var softwareDeploymentState = CreateSoftwareDeploymentState(state, userDeviceRelation);
                    softwareDeploymentStates.Add(softwareDeploymentState);
                }

                Log.DebugFormat("ListSoftwareDeploymentStates done, Count='{0}'", softwareDeploymentStates.Count);
                return softwareDeploymentStates;
            }
            catch (Exception ex)
            {
                Log.Error("ListSoftwareDeploymentStates failed", ex);
                throw new EcmServerException("LIST_SOFTWARE_DEPLOYMENT_STATES_FAILED", ex);
            }
        }

        /// <summary>
        /// Lists the deployment-type states of one assignment on a relation, keeping those whose
        /// enforcement state matches the requested one. Rows of the same deployment type are folded
        /// into one entry that collects its unmet requirements.
        /// </summary>
        public ICollection<SoftwareDeploymentDTState> ListSoftwareDeploymentDTStates(
            UserDeviceRelation userDeviceRelation, int assignmentID, DeploymentEnforcementState enforcementState,
            WindowsIdentity identity)
        {
            if (userDeviceRelation == null)
            {
                throw new ArgumentNullException("userDeviceRelation");
            }

            if (identity == null)
            {
                throw new ArgumentNullException("identity");
            }

            AssertUserDeviceRelationAccess("ListSoftwareDeploymentDTStates", identity, userDeviceRelation);

            try
            {
                Log.DebugFormat(
                    "ListSoftwareDeploymentDTStates, deviceName='{0}', userName='{1}', assignmentID='{2}', enforcementState='{3}'",
                    userDeviceRelation.DeviceName, userDeviceRelation.UserName, assignmentID, enforcementState);

                // An entry matches when it has an enforcement state and GetFirstDigit of that
                // state equals GetFirstDigit of the requested state; entries without a state never
                // match.
                IEnumerable<SoftwareDeploymentDTStateItem> sccmSoftwareDeploymentDTStates = (sccmProxy as ISccmSoftwareManager).
                    ListSoftwareDeploymentDTStates(userDeviceRelation.DeviceName, userDeviceRelation.UserName, assignmentID).Where(
                     x => x.DeploymentTypeEnforcementState.HasValue ? x.DeploymentTypeEnforcementState.Value.GetFirstDigit() == ((short)enforcementState).GetFirstDigit() : false);

                var softwareDeploymentDTStates = new List<SoftwareDeploymentDTState>();

                foreach (var sccmState in sccmSoftwareDeploymentDTStates)
                {
                    // Rows are merged by exact, case-sensitive DeploymentTypeName. Example: three
                    // rows for one deployment type, two of them with a RequirementType, give one
                    // entry with two requirements.
                    var softwareDeploymentDTState = softwareDeploymentDTStates.FirstOrDefault(i => i.DeploymentTypeName.Equals(sccmState.DeploymentTypeName));
                    if (softwareDeploymentDTState == null)
                    {
                        softwareDeploymentDTState = CreateSoftwareDeploymentDTState(sccmState);
                        softwareDeploymentDTStates.Add(softwareDeploymentDTState);
                    }

                    // A row without a RequirementType only creates or reuses the entry and adds no
                    // requirement.
                    if (sccmState.RequirementType != null)
                    {
                        var deploymentTypeRequirement = CreateDeploymentTypeRequirement(sccmState);
                        softwareDeploymentDTState.AddRequirementNotMet(deploymentTypeRequirement);
                    }
                }

                Log.DebugFormat("ListSoftwareDeploymentDTStates done, Count='{0}'", softwareDeploymentDTStates.Count);
                return softwareDeploymentDTStates;
            }
            catch (Exception ex)
            {
                Log.Error("ListSoftwareDeploymentDTStates failed", ex);
                throw new EcmServerException("LIST_SOFTWARE_DEPLOYMENT_DT_STATES_FAILED", ex);
            }
        }

        /// <summary>
        /// Returns every assignment row of the resource whatever its State. In practice these are
        /// pending and failed rows, because CompleteJob deletes the rows of successful jobs.
        /// </summary>
        public ICollection<SoftwareAssignmentState> ListIncompleteSoftwareAssignmentStates(
            ResourceInfo resourceInfo, WindowsIdentity identity)
        {
            if (resourceInfo == null)
            {
                throw new ArgumentNullException("resourceInfo");
            }

            if (identity == null)
            {
                throw new ArgumentNullException("identity");
            }

            AssertResourceAccess("ListIncompleteSoftwareAssignmentStates", identity, resourceInfo.ResourceType,
                resourceInfo.ResourceID);

            try
            {
                Log.DebugFormat("ListIncompleteSoftwareAssignmentStates, {0}", resourceInfo);

                using (var context = new ZenveVikEntities(dbConnection))
                {
                    var states = new List<SoftwareAssignmentState>();
                    // ResourceType is cast to int to match the integer column.
                    var entities = context.SoftwareAssignmentState.Where(x => x.ResourceType == ((int)resourceInfo.ResourceType)
                        && x.ResourceID == resourceInfo.ResourceID);

                    foreach (var entity in entities)
                    {
                        var state = CreateSoftwareAssignmentState(entity);
                        states.Add(state);
                    }

                    Log.DebugFormat("ListIncompleteSoftwareAssignmentStates done, Count='{0}'", states.Count);
                    return states;
                }
            }
            catch (Exception ex)
            {
                Log.Error("ListIncompleteSoftwareAssignmentStates failed", ex);
                throw new EcmServerException("LIST_INCOMPLETE_SOFTWARE_ASSINGMENT_STATES_FAILED", ex);
            }
        }

        /// <summary>
        /// Finds the row, checks access to its resource, deletes the row and writes an audit entry.
        /// A missing row gives SOFTWARE_ASSIGNMENT_STATE_NOT_FOUND, reported before any access
        /// check.
        /// </summary>
        public void DeleteSoftwareAssignmentState(int softwareAssignmentStateID, WindowsIdentity identity)
        {
            try
            {
                using (var context = new ZenveVikEntities(dbConnection))
                {
                    var entity = context.SoftwareAssignmentState.SingleOrDefault(x => x.ID == softwareAssignmentStateID);
                    if (entity == null)
                    {
                        throw new EcmServerException("SOFTWARE_ASSIGNMENT_STATE_NOT_FOUND");
                    }

                    // The DTO supplies the resource for the access check and the data for the
                    // audit entry.
                    var state = CreateSoftwareAssignmentState(entity);

                    AssertResourceAccess("DeleteSoftwareAssignmentState", identity, state.ResourceType,
                        state.ResourceID);

                    context.SoftwareAssignmentState.Remove(entity);

                    var result = context.SaveChanges();
                    // The audit entry is written only if the delete actually changed a row.
                    if (result > 0)
                    {
                        logger.LogInfo(identity.Name, ActionType.DeleteSoftwareAssignmentState,
                            state.ResourceID, state);
                    }
                }
            }
            catch (EcmServerException ex)
            {
                Log.Error("DeleteSoftwareAssignmentState failed", ex);
                throw;
            }
            catch (Exception ex)
            {
                Log.Error("DeleteSoftwareAssignmentState failed", ex);
                throw new EcmServerException("DELETE_SOFTWARE_ASSIGNMENT_STATE_FAILED", ex);
            }
        }

        /// <summary>
        /// Puts one row back to Pending under a new GUID and publishes a fresh job for it when its
        /// device or user still resolves. Group rows and unresolved resources are reset without a
        /// job.
        /// </summary>
        public void ResetSoftwareAssignmentState(int softwareAssignmentStateID, WindowsIdentity identity)
        {
            if (identity == null)
                throw new ArgumentException("identity");

            try
            {
                using (var context = new ZenveVikEntities(dbConnection))
                {                    
                    var entity = context.SoftwareAssignmentState.SingleOrDefault(x => x.ID == softwareAssignmentStateID);
                    if (entity == null)
                    {
                        throw new EcmServerException("SOFTWARE_ASSIGNMENT_STATE_NOT_FOUND");
                    }

                    var state = CreateSoftwareAssignmentState(entity);

                    AssertResourceAccess("ResetSoftwareAssignmentState", identity, state.ResourceType,
                        state.ResourceID);

                    // The new GUID replaces the old one on the row and goes into the new job.
                    // CompleteJob therefore matches this retry, and a result for the earlier job
                    // no longer finds the row.
                    var newGuid = Guid.NewGuid();
                    var creationTime = DateTime.UtcNow;

                    // Change tracking is on in this context, so these edits are picked up by
                    // SaveChanges.
                    entity.SoftwareAssignmentGuid = newGuid;
                    entity.State = (int)SoftwareAssignmentStateEnum.Pending;
                    entity.ErrorMessage = null;
                    entity.ErrorArgument = null;

                    // Joins the non-empty collection IDs with ';'. Example: install A1 and no
                    // uninstall gives A1; install A1 and uninstall U1 give A1;U1.
                    var collectionList = new List<string>();                                        
                    if (!string.IsNullOrEmpty(entity.InstallCollectionID))
                        collectionList.Add(entity.InstallCollectionID);
                    if (!string.IsNullOrEmpty(entity.UninstallCollectionID))
                        collectionList.Add(entity.UninstallCollectionID);

                    var collectionIDs = string.Join(";", collectionList);

                    AbstractJob job = null;

                    switch (state.ResourceType)
                    {
                        case ResourceType.Device:

                            // The device name comes from the local Device row. If that row is
                            // gone, no job is made, but the reset is still saved.
                            var device = context.Device.SingleOrDefault(x => x.ID == entity.ResourceID);
                            if (device != null)
                            {
                                var collectionAssignmentJobData = new CollectionAssignmentJobData(
                                    (SoftwareAction)entity.SoftwareAction, entity.InstallCollectionID,
                                    entity.UninstallCollectionID, new List<string> {device.Name});

                                var resourceInfo = new ResourceInfo()
                                {
                                    ResourceID = entity.ResourceID,
                                    ResourceName = device.Name,
                                    ResourceType = state.ResourceType,
                                };

                                // -1 is passed as the job ID, the same value used for the jobs
                                // built in CreateCollectionAssignmentJobs.
                                job = new CollectionAssignmentJob(-1, collectionIDs, newGuid,
                                    identity.Name, creationTime, collectionAssignmentJobData, null,
                                    resourceInfo);                                
                            }
                            break;
                        case ResourceType.User:
                            // Filters the user list on ResourceID equal to the row's resource and
                            // takes at most one result.
                            var filter = new Velvenor.ZenveVik.Management.Common.Filter
                            {
                                PropertyName = Velvenor.ZenveVik.Management.Common.Users.UserFilterProperty.ResourceID.ToString(),
                                Value = entity.ResourceID,
                                Option = FilterOption.Equal,
                                IgnoreCase = false
                            };

                            var searchFilter = new FilterSet();
                            searchFilter.Filters.Add(filter);

                            var dataRequest = new DataRequest()
                            {
                                SearchFilter = searchFilter,
                                FieldFilters = null,
                                SortOrder = null,
                                Skip = 0,
                                Take = 1,
                            };

                            // The lookup runs with the caller's identity; if no user comes back,
                            // no job is made.
                            var userInfo = userInfoReader.ListUserInfos(identity, dataRequest).Items.FirstOrDefault();
                            if (userInfo != null)
                            {
                                var collectionUserAssignmentJobData = new CollectionUserAssignmentJobData(
                                    (SoftwareAction)entity.SoftwareAction, entity.InstallCollectionID,
                                    entity.UninstallCollectionID, new List<int> {userInfo.ResourceID});

                                var resourceInfo = new ResourceInfo()
                                {
                                    ResourceID = entity.ResourceID,
                                    ResourceName = userInfo.UniqueUserName,
                                    ResourceType = state.ResourceType
                                };

                                job = new CollectionUserAssignmentJob(-1, collectionIDs, newGuid,
                                    identity.Name, creationTime, collectionUserAssignmentJobData, null, resourceInfo);                                                                
                            }
                            break;
                        case ResourceType.Group:
                            break;
                    }

                    // The job and the audit entry both follow only a save that changed rows.
                    var result = context.SaveChanges();
                    if (result > 0)
                    {
                        if (OnNewJob != null && job != null)
                        {
                            OnNewJob(new AbstractJob[] { job });
                        }
                        logger.LogInfo(identity.Name, ActionType.ResetSoftwareAssignmentState,
                            state.ResourceID, state);
                    }
                }
            }
            catch (EcmServerException ex)
            {
                Log.Error("ResetSoftwareAssignmentState failed", ex);
                throw;
            }
            catch (Exception ex)
            {
                Log.Error("ResetSoftwareAssignmentState failed", ex);
                throw new EcmServerException("RESET_SOFTWARE_ASSIGNMENT_STATE_FAILED", ex);
            }
        }

        /// <summary>
        /// Reads one row by ID without an identity or access check. Exceptions other than the
        /// not-found code reach the caller unwrapped.
        /// </summary>
        public SoftwareAssignmentState GetSoftwareAssignmentState(int softwareAssignmentStateID)
        {
            using(var ctx = new ZenveVikEntities(dbConnection)) {
                var swState = ctx.SoftwareAssignmentState.SingleOrDefault(s => s.ID == softwareAssignmentStateID);

                if (swState == null)
                    throw new EcmServerException("SOFTWARE_ASSIGNMENT_STATE_NOT_FOUND");

                return CreateSoftwareAssignmentState(swState);
            }            
        }

        /// <summary>
        /// Returns the collection types named by the access items whose stored CollectionType
        /// equals memberType.
        /// </summary>
        public ICollection<SoftwareCollectionType> ListSoftwareCollectionTypes(IEnumerable<ProfileSoftwareCollectionTypeAccessItem> accessItems, MemberType memberType)
        {
            try
            {
                Log.Debug("ListSoftwareCollectionTypes");

                using (var context = new ZenveVikEntities(dbConnection))
                {
                    // The access items are an in-memory sequence, so the join runs in memory over
                    // all SoftwareCollectionType rows, and an ID listed twice yields its type
                    // twice.
                    var sccEntities = accessItems.Select(x => x.SoftwareCollectionTypeID)
                        .Join(context.SoftwareCollectionType, a => a, b => b.ID, (a, b) => new { a, b })
                        .Where(a => a.b.CollectionType == (int)memberType)
                        .Select(a => a.b);

                    var softwareCollectionTypes = new List<SoftwareCollectionType>();

                    foreach (var entity in sccEntities)
                    {
                        var softwareCollectionType = CreateSoftwareCollectionType(entity);
                        softwareCollectionTypes.Add(softwareCollectionType);
                    }

                    Log.DebugFormat("ListSoftwareCollectionTypes done, Count='{0}'", softwareCollectionTypes.Count);
                    return softwareCollectionTypes;
                }
            }
            catch (Exception ex)
            {
                Log.Error("ListSoftwareCollectionTypes failed", ex);
                throw new EcmServerException("LIST_SOFTWARE_COLLECTION_TYPES_FAILED", ex);
            }
        }

        /// <summary>
        /// Looks up one collection type by ID and throws SOFTWARE_COLLECTION_TYPE_NOT_FOUND when it
        /// is absent; other failures become GET_SOFTWARE_COLLECTION_TYPE_FAILED.
        /// </summary>
        public SoftwareCollectionType GetSoftwareCollectionType(int softwareCollectionTypeID)
        {
            try
            {
                Log.Debug("GetSoftwareCollectionType");

                using (var context = new ZenveVikEntities(dbConnection))
                {
                    var entity = context.SoftwareCollectionType.SingleOrDefault(x => x.ID == softwareCollectionTypeID);
                    if (entity == null)
                    {
                        throw new EcmServerException("SOFTWARE_COLLECTION_TYPE_NOT_FOUND");
                    }

                    var softwareCollectionType = CreateSoftwareCollectionType(entity);

                    Log.Debug("GetSoftwareCollectionType done");
                    return softwareCollectionType;
                }
            }
            catch (EcmServerException ex)
            {
                Log.Error("GetSoftwareCollectionType failed", ex);
                throw;
            }
            catch (Exception ex)
            {
                Log.Error("GetSoftwareCollectionType failed", ex);
                throw new EcmServerException("GET_SOFTWARE_COLLECTION_TYPE_FAILED");
            }
        }

        /// <summary>
        /// Validates the type, refuses a second row with the same member type and label, stores it
        /// and returns the ID the database assigned.
        /// </summary>
        public int AddSoftwareCollectionType(SoftwareCollectionType softwareCollectionType)
        {
            if (softwareCollectionType == null)
            {
                throw new ArgumentNullException("softwareCollectionType");
            }

            try
            {
                Log.Debug("AddSoftwareCollectionType");

                // Any validation result at all rejects the type before the database is touched.
                var validationResults = softwareCollectionType.Validate();
                if (validationResults.Any())
                {
                    throw new EcmServerException("SOFTWARE_COLLECTION_TYPE_NOT_VALID");
                }

                using (var context = new ZenveVikEntities(dbConnection))
                {
                    int memberType = (int)softwareCollectionType.MemberType;
                    string softwareLabel = softwareCollectionType.SoftwareLabel;

                    // An existing row with this member type and label makes the add fail with
                    // SOFTWARE_COLLECTION_TYPE_ALREADY_EXISTS. SingleOrDefault throws if more than
                    // one row matches, and that surfaces as ADD_SOFTWARE_COLLECTION_TYPE_FAILED.
                    var existingEntity = context.SoftwareCollectionType.SingleOrDefault(x =>
                        x.CollectionType == memberType
                        && x.SoftwareLabel.Equals(softwareLabel, StringComparison.InvariantCultureIgnoreCase));

                    if (existingEntity != null)
                    {
                        throw new EcmServerException("SOFTWARE_COLLECTION_TYPE_ALREADY_EXISTS");
                    }

                    // Correlation keys are stored as a JSON string, which
                    // CreateSoftwareCollectionType deserializes on read.
                    var entity = new DataAccess.SoftwareCollectionType()
                    {
                        CollectionType = memberType,
                        SoftwareLabel = softwareLabel,
                        RegexInstallCollection = softwareCollectionType.RegexInstallCollection.ToString(),
                        RegexUninstallCollection = softwareCollectionType.RegexUninstallCollection.ToString(),
                        CorrelationKeys = JsonConvert.SerializeObject(softwareCollectionType.CorrelationKeys)
                    };

                    context.SoftwareCollectionType.Add(entity);

                    var result = context.SaveChanges();

                    Log.Debug("AddSoftwareCollectionType done");
                    // SaveChanges fills in the database-generated key of the added entity, and
                    // that key is returned.
                    return entity.ID;
                }
            }
            catch (EcmServerException ex)
            {
                Log.Error("AddSoftwareCollectionType failed", ex);
                throw;
            }
            catch (Exception ex)
            {
                Log.Error("AddSoftwareCollectionType failed", ex);
                throw new EcmServerException("ADD_SOFTWARE_COLLECTION_TYPE_FAILED");
            }
        }

        /// <summary>
        /// Overwrites every stored field of an existing type and returns whether any row changed.
        /// The duplicate check ignores the row being updated, so keeping the same label is allowed.
        /// </summary>
        public bool UpdateSoftwareCollectionType(SoftwareCollectionType softwareCollectionType)
        {
            if (softwareCollectionType == null)
            {
                throw new ArgumentNullException("softwareCollectionType");
            }

            try
            {
                Log.Debug("UpdateSoftwareCollectionType");

                var validationResults = softwareCollectionType.Validate();
                if (validationResults.Any())
                {
                    throw new EcmServerException("SOFTWARE_COLLECTION_TYPE_NOT_VALID");
                }

                using (var context = new ZenveVikEntities(dbConnection))
                {
                    var entity = context.SoftwareCollectionType.SingleOrDefault(x => x.ID == softwareCollectionType.ID);
                    if (entity == null)
                    {
                        throw new EcmServerException("SOFTWARE_COLLECTION_TYPE_NOT_FOUND");
                    }

                    int memberType = (int)softwareCollectionType.MemberType;
                    string softwareLabel = softwareCollectionType.SoftwareLabel;

                    var existingEntity = context.SoftwareCollectionType.SingleOrDefault(x =>
                        x.CollectionType == memberType
                        && x.SoftwareLabel.Equals(softwareLabel, StringComparison.InvariantCultureIgnoreCase));

                    if (existingEntity != null && existingEntity.ID != entity.ID)
                    {
                        throw new EcmServerException("SOFTWARE_COLLECTION_TYPE_ALREADY_EXISTS");
                    }

                    entity.CollectionType = memberType;
                    entity.SoftwareLabel = softwareLabel;
                    entity.RegexInstallCollection = softwareCollectionType.RegexInstallCollection;
                    entity.RegexUninstallCollection = softwareCollectionType.RegexUninstallCollection;
                    entity.CorrelationKeys = JsonConvert.SerializeObject(softwareCollectionType.CorrelationKeys);

                    var result = context.SaveChanges();

                    Log.Debug("UpdateSoftwareCollectionType done");
                    // False when SaveChanges wrote nothing, for example when no stored value
                    // differs.
                    return result > 0;
                }
            }
            catch (EcmServerException ex)
            {
                Log.Error("UpdateSoftwareCollectionType failed", ex);
                throw;
            }
            catch (Exception ex)
            {
                Log.Error("UpdateSoftwareCollectionType failed", ex);
                throw new EcmServerException("UPDATE_SOFTWARE_COLLECTION_TYPE_FAILED");
            }
        }

        /// <summary>
        /// Returns false rather than failing when the ID does not exist.
        /// </summary>
        public bool DeleteSoftwareCollectionType(int softwareCollectionTypeID)
        {
            try
            {
                Log.Debug("DeleteSoftwareCollectionType");

                using (var context = new ZenveVikEntities(dbConnection))
                {
                    var deleted = false;
                    var entity = context.SoftwareCollectionType.SingleOrDefault(x => x.ID == softwareCollectionTypeID);
                    if (entity != null)
                    {
                        context.SoftwareCollectionType.Remove(entity);
                        deleted = context.SaveChanges() > 0;
                    }

                    Log.DebugFormat("DeleteSoftwareCollectionType done, Deleted='{0}'", deleted);
                    return deleted;
                }
            }
            catch (EcmServerException ex)
            {
                Log.Error("DeleteSoftwareCollectionType failed", ex);
                throw;
            }
            catch (Exception ex)
            {
                Log.Error("DeleteSoftwareCollectionType failed", ex);
                throw new EcmServerException("DELETE_SOFTWARE_COLLECTION_TYPE_FAILED");
            }
        }

        /// <summary>
        /// Delegates to a new SoftwareCollectionInfoReader built on each call from this manager and
        /// the SCCM proxy. There is no catch here, so the reader's exceptions reach the caller as
        /// thrown.
        /// </summary>
        public ICollection<SoftwareCollectionInfo> ListSoftwareCollectionInfos(
            IEnumerable<ProfileSoftwareCollectionTypeAccessItem> accessItems,
            MemberType memberType, IEnumerable<ResourceInfo> resourceInfos)
        {
            Log.Debug("ListSoftwareCollectionInfos");

            ISoftwareCollectionInfoReader softwareCollectionInfoReader = new SoftwareCollectionInfoReader((this as ISoftwareManagerInternal),
                sccmProxy);

            var softwareCollectionInfos = softwareCollectionInfoReader.ListSoftwareCollectionInfos(
                accessItems, memberType, resourceInfos);

            Log.DebugFormat("ListSoftwareCollectionInfos done, Count='{0}'",
                softwareCollectionInfos.Count());

            return softwareCollectionInfos;
        }

        /// <summary>
        /// Disposing stops the refresh thread and waits for it to end.
        /// </summary>
        protected override void DoDispose()
        {
            Stop();
        }

        /// <summary>
        /// Enabling the module starts the refresh thread and disabling stops it; each call does
        /// nothing when the thread is already in that state.
        /// </summary>
        protected override void DoSetEnabled(bool enabled)
        {
            if (enabled)
            {
                Start();
            }
            else
            {
                Stop();
            }
        }

        /// <summary>
        /// Creates the worker and blocks until it signals that it is running, then releases the
        /// event. Execute signals before its first cycle, so Start does not wait for a refresh to
        /// finish.
        /// </summary>
        protected virtual void Start()
        {
            if (thread == null)
            {
                Log.Debug("Start");

                eventStarted = new ManualResetEvent(false);
                terminated = false;
                thread = new Thread(Execute) { Name = "SoftwareManagerThread", Priority = ThreadPriority.Normal };
                thread.Start();
                eventStarted.WaitOne();
                eventStarted.Dispose();
                eventStarted = null;

                Log.Info("Started");
            }
        }

        /// <summary>
        /// Signals the loop and joins the thread, so it blocks until the current cycle ends and the
        /// half-second wait notices the flag. terminated is reset afterwards so a later Start
        /// begins clean.
        /// </summary>
        protected virtual void Stop()
        {
            if (thread != null)
            {
                Log.Debug("Stop");

                terminated = true;
                thread.Join();
                thread = null;
                terminated = false;

                Log.Info("Stopped");
            }
        }

        /// <summary>
        /// Casts both codes to SoftwareSummaryState and returns the greater one, relying on the
        /// enum's numeric order. Example: deploymentState 2 and assignmentState 5 give
        /// (SoftwareSummaryState)5, and equal values give the deployment value.
        /// </summary>
        protected virtual SoftwareSummaryState DoCreateSoftwareSummaryState(int deploymentState, int assignmentState)
        {
            var ds = (SoftwareSummaryState)deploymentState;
            var ass = (SoftwareSummaryState)assignmentState;

            if (ds < ass)
            {
                return ass;
            }
            else
            {
                return ds;
            }
        }

        /// <summary>
        /// Maps one SCCM requirement row; for a global condition, the rule name is left null.
        /// </summary>
        private static DeploymentTypeRequirement CreateDeploymentTypeRequirement(SoftwareDeploymentDTStateItem state)
        {
            var type = DeploymentTypeRequirementTypeConverter.GetDeploymentTypeRequirementType(state.RequirementType);
            return new DeploymentTypeRequirement
            {
                Type = type,
                Name = type == DeploymentTypeRequirementType.GlobalCondition ? null : state.RequirementRuleName,
                ApplicationName = state.RequirementApplicationName,
                ApplicationModelName = state.RequirementApplicationModelName,
                DeploymentTypeName = state.RequirementDeploymentTypeName,
                DeploymentTypeModelName = state.RequirementDeploymentTypeModelName
            };
        }

        /// <summary>
        /// Copies one SCCM deployment-type row, converts its enforcement code and exit-code type to
        /// local enums, and keeps the raw enforcement code beside the converted one.
        /// </summary>
        private static SoftwareDeploymentDTState CreateSoftwareDeploymentDTState(SoftwareDeploymentDTStateItem state)
        {
            return new SoftwareDeploymentDTState
            {
                DeploymentTypeName = state.DeploymentTypeName,
                DeploymentTypeModelName = state.DeploymentTypeModelName,
                EnforcementStateCode = (int?)state.DeploymentTypeEnforcementState,
                EnforcementStateDescription = state.DeploymentTypeEnforcementStateDescription,
                EnforcementState = EnforcementStateConverter.GetEnforcementState(state.DeploymentTypeEnforcementState),
                LastStatusTime = state.LastStatusTime,
                IsLastStatusFromLatestRevision = state.IsLastStatusFromLatestRevision,
                ExitCode = state.ExitCode,
                ExitCodeDescription = state.ExitCodeDescription,
                ExitCodeDTType = ExitCodeTypeConverter.GetExitCodeType(state.ExitCodeDTType),
                ExitCodeDTName = state.ExitCodeDTName,
                ExitCodeDTDescription = state.ExitCodeDTDescription
            };
        }

        /// <summary>
        /// Fails with ArgumentException when DeploymentIntent does not parse into
        /// SoftwareDeploymentIntent. Otherwise it maps the SCCM row and attaches the relation it
        /// was queried for.
        /// </summary>
        private static SoftwareDeploymentState CreateSoftwareDeploymentState(SoftwareDeploymentDetailStateItem state,
            UserDeviceRelation userDeviceRelation)
        {
            SoftwareDeploymentIntent softwareDeploymentIntent;
            if (!Extensions.TryParseEnum<SoftwareDeploymentIntent>(state.DeploymentIntent, out softwareDeploymentIntent))
            {
                throw new ArgumentException(string.Format("invalid DeploymentIntent '{0}'",
                    state.DeploymentIntent));
            }

            return new SoftwareDeploymentState
            {
                AssignmentID = state.AssignmentID,
                UserDeviceRelation = userDeviceRelation,
                ApplicationName = state.ApplicationName,
                ApplicationModelName = state.ApplicationModelName,
                DeploymentAction = SoftwareActionConverter.GetSoftwareAction(state.DeploymentAction),
                DeploymentIntent = softwareDeploymentIntent,
                CollectionID = state.CollectionID,
                CollectionName = state.CollectionName,
                EnforcementStateCode = (int?)state.ApplicationEnforcementState,
                EnforcementStateDescription = state.ApplicationEnforcementStateDescription,
                EnforcementState = EnforcementStateConverter.GetEnforcementState(state.ApplicationEnforcementState),
                LastStatusTime = state.LastStatusTime,
                IsLastStatusFromLatestRevision = state.IsLastStatusFromLatestRevision
            };
        }

        /// <summary>
        /// Converts a row to the DTO, casting the integer columns to their enums.
        /// </summary>
        private static SoftwareAssignmentState CreateSoftwareAssignmentState(DataAccess.SoftwareAssignmentState entity)
        {
            return new SoftwareAssignmentState
            {
                ID = entity.ID,
                ResourceID = entity.ResourceID,
                ResourceType = (ResourceType)entity.ResourceType,
                SoftwareAction = (SoftwareAction)entity.SoftwareAction,
                SoftwareLabel = entity.SoftwareLabel,
                SoftwareKeyDisplayName = entity.SoftwareKeyDisplayName,
                InstallCollectionID = entity.InstallCollectionID,
                UninstallCollectionID = entity.UninstallCollectionID,
                SoftwareAssignmentGuid = entity.SoftwareAssignmentGuid,
                SoftwareAssignmentStateEnum = (SoftwareAssignmentStateEnum)entity.State,
                ErrorMessage = entity.ErrorMessage,
                ErrorArgument = entity.ErrorArgument
            };
        }

        /// <summary>
        /// Reverses the storage used by AddSoftwareCollectionType: the integer column becomes
        /// MemberType and the JSON column becomes the correlation key list.
        /// </summary>
        private static SoftwareCollectionType CreateSoftwareCollectionType(DataAccess.SoftwareCollectionType entity)
        {
            int id = entity.ID;
            var memberType = (MemberType)entity.CollectionType;
            string softwareLabel = entity.SoftwareLabel;
            string regexInstallCollection = entity.RegexInstallCollection;
            string regexUninstallCollection = entity.RegexUninstallCollection;
            IEnumerable<string> correlationKeys = JsonConvert.DeserializeObject<IEnumerable<string>>(entity.CorrelationKeys);

            return new SoftwareCollectionType
            {
                ID = id,
                MemberType = memberType,
                SoftwareLabel = softwareLabel,
                RegexInstallCollection = regexInstallCollection,
                RegexUninstallCollection = regexUninstallCollection,
                CorrelationKeys = correlationKeys
            };

        }

        /// <summary>
        /// Turns all application deployment rows into per-target counts. Rows with a device name
        /// and no user are counted per device, rows with both per device and user, and rows without
        /// a device name are left out. Only Success, InProgress, RequirementsNotMet, Error and
        /// Unknown are counted, and every item gets the same refresh time.
        /// </summary>
        private ICollection<SoftwareDeploymentSummaryState> CreateSoftwareDeploymentSummaryStates(
            IEnumerable<ApplicationDeploymentStateItem> applicationDeploymentStateItems)
        {
            Log.Debug("CreateSoftwareDeploymentSummaryStates");

            var ds = new List<SoftwareDeploymentSummaryState>();
            var refreshTime = DateTime.UtcNow;

            if (applicationDeploymentStateItems.Any())
            {
                var deviceApplicationDeploymentStateItems = applicationDeploymentStateItems
                    .Where(x => !string.IsNullOrEmpty(x.DeviceName) && x.UserResourceID == null);

                if (deviceApplicationDeploymentStateItems.Any())
                {
                    // Device names group ignoring case, and the group keeps the first spelling
                    // seen. Example: PC1 with Success and pc1 with Error become one PC1 item with
                    // NumSuccess 1 and NumError 1.
                    foreach (var grp in deviceApplicationDeploymentStateItems.GroupBy(
                        a => a.DeviceName, StringComparer.InvariantCultureIgnoreCase))
                    {
                        var numSuccess = grp.Count(x => x.EnforcementState == EnforcementState.Success);
                        var numInProgress = grp.Count(x => x.EnforcementState == EnforcementState.InProgress);
                        var numReqNotMet = grp.Count(x => x.EnforcementState == EnforcementState.RequirementsNotMet);
                        var numError = grp.Count(x => x.EnforcementState == EnforcementState.Error);
                        var numUnknown = grp.Count(x => x.EnforcementState == EnforcementState.Unknown);

                        var item = new SoftwareDeploymentSummaryState
                        {
                            DeviceName = grp.Key,
                            UserResourceID = null,
                            RefreshTime = refreshTime,
                            NumSuccess = numSuccess,
                            NumInProgress = numInProgress,
                            NumError = numError,
                            NumReqNotMet = numReqNotMet,
                            NumUnknown = numUnknown
                        };

                        ds.Add(item);
                    }
                }

                var userApplicationDeploymentStateItems = applicationDeploymentStateItems
                    .Where(x => !string.IsNullOrEmpty(x.DeviceName) && x.UserResourceID != null);

                if (userApplicationDeploymentStateItems.Any())
                {
                    // Here the device name is upper-cased in the key, so pc1 and PC1 for user 7
                    // merge into one item whose DeviceName is PC1.
                    foreach (var grp in userApplicationDeploymentStateItems.GroupBy(
                        a => new {DeviceName = a.DeviceName.ToUpper(), UserResourceID = a.UserResourceID })
                        )
                    {
                        var numSuccess = grp.Count(x => x.EnforcementState == EnforcementState.Success);
                        var numInProgress = grp.Count(x => x.EnforcementState == EnforcementState.InProgress);
                        var numReqNotMet = grp.Count(x => x.EnforcementState == EnforcementState.RequirementsNotMet);
                        var numError = grp.Count(x => x.EnforcementState == EnforcementState.Error);
                        var numUnknown = grp.Count(x => x.EnforcementState == EnforcementState.Unknown);

                        var item = new SoftwareDeploymentSummaryState
                        {
                            DeviceName = grp.Key.DeviceName,
                            UserResourceID = grp.Key.UserResourceID,
                            RefreshTime = refreshTime,
                            NumSuccess = numSuccess,
                            NumInProgress = numInProgress,
                            NumError = numError,
                            NumReqNotMet = numReqNotMet,
                            NumUnknown = numUnknown
                        };

                        ds.Add(item);
                    }
                }
            }

            Log.DebugFormat("CreateSoftwareDeploymentSummaryStates done, Count='{0}'", ds.Count);

            return ds;
        }

        /// <summary>
        /// Replaces the whole SoftwareDeploymentState table with the given items. Any failure is
        /// logged and swallowed so the refresh loop keeps running.
        /// </summary>
        private void UpdateSoftwareDeploymentSummaryStates(
            IEnumerable<SoftwareDeploymentSummaryState> softwareDeploymentSummaryStates)
        {
            try
            {
                Log.Debug("UpdateSoftwareDeploymentSummaryStates");

                using (var context = new ZenveVikEntities(dbConnection))
                {
                    // Allows 300 seconds per command for the truncate and the bulk insert.
                    context.Database.CommandTimeout = 300;
                    context.Configuration.AutoDetectChangesEnabled = false;
                    context.Configuration.ValidateOnSaveEnabled = false;                    

                    // The truncate runs at once, apart from SaveChanges, so if the insert fails,
                    // the table stays empty until a later cycle succeeds.
                    context.Database.ExecuteSqlCommand("TRUNCATE TABLE SoftwareDeploymentState");

                    foreach (var softwareDeploymentSummaryState in softwareDeploymentSummaryStates)
                    {
                        // Empty device names are stored as null; counts and refresh time are
                        // copied unchanged.
                        var entity = new DataAccess.SoftwareDeploymentState()
                        {
                            DeviceName = (!string.IsNullOrEmpty(softwareDeploymentSummaryState.DeviceName)) ? softwareDeploymentSummaryState.DeviceName : null,
                            UserResourceID = (softwareDeploymentSummaryState.UserResourceID != null) ? softwareDeploymentSummaryState.UserResourceID : null,
                            RefreshTime = softwareDeploymentSummaryState.RefreshTime,
                            NumSuccess = softwareDeploymentSummaryState.NumSuccess,
                            NumInProgress = softwareDeploymentSummaryState.NumInProgress,
                            NumError = softwareDeploymentSummaryState.NumError,
                            NumReqNotMet = softwareDeploymentSummaryState.NumReqNotMet,
                            NumUnknown = softwareDeploymentSummaryState.NumUnknown
                        };

                        context.SoftwareDeploymentState.Add(entity);
                    }

                    context.SaveChanges();

                    Log.Debug("UpdateSoftwareDeploymentSummaryStates done");
                }
            }
            catch (Exception ex)
            {
                Log.Error("UpdateSoftwareDeploymentSummaryStates failed", ex);
            }
        }

        /// <summary>
        /// One refresh cycle: fetch all deployment states from SCCM, summarise them and replace the
        /// table. A failure is logged, and the loop goes on to the next cycle.
        /// </summary>
        private void Exec()
        {
            try
            {
                Log.Debug("Exec");

                // The call takes no filter, so the summary covers everything the proxy returns.
                var applicationDeploymentStateItems = (sccmProxy as ISccmSoftwareManager).ListApplicationDeploymentStates();

                var softwareDeploymentSummaries = CreateSoftwareDeploymentSummaryStates(applicationDeploymentStateItems);

                UpdateSoftwareDeploymentSummaryStates(softwareDeploymentSummaries);

                Log.Debug("Exec done");
            }
            catch (Exception ex)
            {
                Log.Error("Exec failed", ex);
            }
        }

        /// <summary>
        /// Worker loop: signals Start, then runs a cycle and waits CheckInterval seconds in 500 ms
        /// steps, checking terminated after each step. Example: CheckInterval 60 gives 120 sleeps,
        /// so Stop is noticed within about half a second while waiting. A CheckInterval of zero or
        /// less skips the wait entirely.
        /// </summary>
        private void Execute()
        {
            eventStarted.Set();
            while (!terminated)
            {
                Exec();

                var wt = new TimeSpan(0, 0, softwareManagerConfig.CheckInterval);
                while (wt.TotalSeconds > 0 && !terminated)
                {
                    var wait = new TimeSpan(0, 0, 0, 0, 500);
                    Thread.Sleep(wait);
                    wt = wt.Subtract(wait);
                }
            }
        }

        /// <summary>
        /// Finds the job's rows by its transaction GUID, action and both collection IDs. On success
        /// they are deleted; on failure they are set to Error, with the job message, if any, as
        /// ErrorArgument. Exceptions are logged and not rethrown to the job runner.
        /// </summary>
        private void CompleteCollectionAssignmentJob(AbstractJob job, JobResult jobResult)
        {
            try
            {
                using (var context = new ZenveVikEntities(dbConnection))
                {                    
                    var jd = job.JobData as CollectionAssignmentJobData;
                    var states = context.SoftwareAssignmentState.Where(x => x.SoftwareAssignmentGuid.Equals(job.TransactionID)
                        && x.SoftwareAction == (int)jd.SoftwareAction
                        && x.InstallCollectionID == jd.InstallCollectionID && x.UninstallCollectionID == jd.UninstallCollectionID);

                    if (jobResult.Success)
                    {                        
                        // Change detection is only turned off for the deletes. The failure branch
                        // needs it on so the edited properties are saved.
                        context.Configuration.AutoDetectChangesEnabled = false;
                        context.Configuration.ValidateOnSaveEnabled = false;

                        foreach (var state in states)
                        {
                            context.SoftwareAssignmentState.Remove(state);
                        }
                    }
                    else
                    {
                        foreach (var state in states)
                        {
                            state.State = (int)SoftwareAssignmentStateEnum.Error;
                            state.ErrorMessage = "SoftwareAssignmentJob failed";
                            state.ErrorArgument = (!string.IsNullOrEmpty(jobResult.Message)) ? jobResult.Message : null;
                        }
                    }

                    context.SaveChanges();                    
                }
            }
            catch (Exception ex)
            {
                Log.Error("CompleteSoftwareAssignmentJob failed", ex);
            }
        }

        /// <summary>
        /// Same handling as CompleteCollectionAssignmentJob, but it reads the user-assignment job
        /// data for the action and collection IDs.
        /// </summary>
        private void CompleteCollectionUserAssignmentJob(AbstractJob job, JobResult jobResult)            
        {
            try
            {
                using (var context = new ZenveVikEntities(dbConnection))
                {                    
                    var jd = job.JobData as CollectionUserAssignmentJobData;
                    var states = context.SoftwareAssignmentState.Where(x => x.SoftwareAssignmentGuid.Equals(job.TransactionID)
                        && x.SoftwareAction == (int)jd.SoftwareAction
                        && x.InstallCollectionID == jd.InstallCollectionID && x.UninstallCollectionID == jd.UninstallCollectionID);

                    if (jobResult.Success)
                    {                        
                        context.Configuration.AutoDetectChangesEnabled = false;
                        context.Configuration.ValidateOnSaveEnabled = false;

                        foreach (var state in states)
                        {
                            context.SoftwareAssignmentState.Remove(state);
                        }
                    }
                    else
                    {
                        foreach (var state in states)
                        {
                            state.State = (int)SoftwareAssignmentStateEnum.Error;
                            state.ErrorMessage = "SoftwareAssignmentJob failed";
                            state.ErrorArgument = (!string.IsNullOrEmpty(jobResult.Message)) ? jobResult.Message : null;
                        }
                    }

                    context.SaveChanges();                    
                }
            }
            catch (Exception ex)
            {
                Log.Error("CompleteCollectionUserAssignmentJob failed", ex);
            }
        }

        /// <summary>
        /// Runs on the background task from UpdateSoftwareCollections: publishes the jobs through
        /// OnNewJob, then writes one audit entry per resource group. Any exception is logged here,
        /// since nothing waits on the task.
        /// </summary>
        private void CompleteUpdateSoftwareCollections(IEnumerable<AbstractJob> jobs,
            string userName, IEnumerable<Tuple<int, string, List<SoftwareAssignmentLogData>>> logItems)
        {
            try
            {
                Log.Debug("CompleteUpdateSoftwareCollections");

                if(jobs != null && jobs.Any() && OnNewJob != null)
                {
                    // ToArray fixes the job list before it is handed to subscribers.
                    OnNewJob(jobs.ToArray());
                }

                if (logItems != null && logItems.Any())
                {
                    using (var context = new ZenveVikEntities(dbConnection))
                    {
                        // The audit entries share one context, passed to each LogInfo call, and
                        // are saved together after the loop.
                        context.Configuration.AutoDetectChangesEnabled = false;
                        context.Configuration.ValidateOnSaveEnabled = false;

                        foreach (var item in logItems)
                        {
                            var syncItem = new DeviceSoftwareAssignmentLogData()
                            {
                                ID = item.Item1,
                                DeviceName = item.Item2,
                                SoftwareAssignments = item.Item3
                            };

                            logger.LogInfo(userName, ActionType.UpdateSoftwareCollections,
                                syncItem.ID, syncItem, context);
                        }

                        context.SaveChanges();
                    }
                }

                Log.Debug("CompleteUpdateSoftwareCollections done");
            }
            catch (Exception ex)
            {
                Log.Error("CompleteUpdateSoftwareCollections failed", ex);
            }
        }

        /// <summary>
        /// Builds one job per group of assignments with the same resource type, action, install
        /// collection and uninstall collection. Example: three devices and two users with identical
        /// collections and action give one device job listing three names and one user job listing
        /// two IDs; Group assignments get no job.
        /// </summary>
        private IEnumerable<AbstractJob> CreateCollectionAssignmentJobs(Guid transactionID, string userName, 
            DateTime creationTime, IEnumerable<SoftwareCollectionAssignment> softwareCollectionAssignments)
        {
            var jobs = new List<AbstractJob>();

            var softwareCollectionAssignmentGroup = softwareCollectionAssignments.GroupBy(a => 
                    new { a.ResourceInfo.ResourceType, a.SoftwareAction, a.InstallCollectionID, a.UninstallCollectionID })
                .Select(grp => new { grp.Key,
                    ResourceInfos = grp.Select(x => x.ResourceInfo).ToList()
                    });

            var random = new Random();

            foreach(var grp in softwareCollectionAssignmentGroup)
            {
                // A group is never empty, so Next(count) returns a valid index. One randomly
                // chosen member serves as the job's ResourceInfo.
                var randomIndex = random.Next(grp.ResourceInfos.Count);
                var otherResource = grp.ResourceInfos[randomIndex];

                var collectionList = new List<string>();
                if (!string.IsNullOrEmpty(grp.Key.InstallCollectionID))
                    collectionList.Add(grp.Key.InstallCollectionID);
                if (!string.IsNullOrEmpty(grp.Key.UninstallCollectionID))
                    collectionList.Add(grp.Key.UninstallCollectionID);

                var collectionIDs = string.Join(";", collectionList);

                // A fresh ResourceInfo copies the chosen member's ID, name and type.
                var resourceInfo = new ResourceInfo { ResourceID = otherResource.ResourceID, ResourceName = otherResource.ResourceName,
                    ResourceType = otherResource.ResourceType };

                switch (grp.Key.ResourceType)
                {
                    case ResourceType.Device:
                        // Device jobs identify their targets by resource name.
                        var collectionAssignmentJobData = new CollectionAssignmentJobData(
                            grp.Key.SoftwareAction, grp.Key.InstallCollectionID,
                            grp.Key.UninstallCollectionID, 
                            grp.ResourceInfos.Select(x => x.ResourceName));

                        AbstractJob collectionAssignmentJob = new CollectionAssignmentJob(-1, collectionIDs,
                            transactionID, userName, creationTime, collectionAssignmentJobData, null,
                            resourceInfo);

                        jobs.Add(collectionAssignmentJob);
                        break;
                    case ResourceType.User:
                        // User jobs identify their targets by resource ID.
                        var collectionUserAssignmentJobData = new CollectionUserAssignmentJobData(
                            grp.Key.SoftwareAction, grp.Key.InstallCollectionID,
                            grp.Key.UninstallCollectionID,
                            grp.ResourceInfos.Select(x => x.ResourceID));

                        AbstractJob collectionUserAssignmentJob = new CollectionUserAssignmentJob(-1, collectionIDs,
                            transactionID, userName, creationTime, collectionUserAssignmentJobData, null,
                            resourceInfo);

                        jobs.Add(collectionUserAssignmentJob);                        
                        break;
                    case ResourceType.Group:
                        break;
                }
            }

            return jobs;
        }

        /// <summary>
        /// Counts distinct device IDs and distinct user IDs in the batch and compares them with the
        /// limits from the caller's profile settings, where reaching a limit exactly is allowed.
        /// Example: with a device limit of 10, ten distinct devices pass and eleven throw
        /// SW_ASSIGNMENT_DEVICE_LIMIT_REACHED. Repeated assignments to one device count once.
        /// </summary>
        private void AssertSoftwareLimitations(
            IEnumerable<SoftwareCollectionAssignment> softwareCollectionAssignments, WindowsIdentity identity)
        {
            var deviceAssignmentCount = softwareCollectionAssignments.Where(
                x => x.ResourceInfo.ResourceType == ResourceType.Device).Select(
                x => x.ResourceInfo.ResourceID).Distinct().Count();

            var userAssignmentCount = softwareCollectionAssignments.Where(
                x => x.ResourceInfo.ResourceType == ResourceType.User).Select(
                x => x.ResourceInfo.ResourceID).Distinct().Count();

            // Profile settings are resolved from the identity's group SID and deny-only SID
            // claims.
            var roles = from i in identity.Claims
                        where i.Type == "http://schemas.microsoft.com/ws/2008/06/identity/claims/groupsid" ||
                        i.Type == "http://schemas.xmlsoap.org/ws/2005/05/identity/claims/denyonlysid"
                        select i.Value;

            var profileSettings = permissionManager.GetProfileSettings(roles);

            if (deviceAssignmentCount > profileSettings.SWAssignmentDeviceLimit)
            {
                throw new EcmServerException("SW_ASSIGNMENT_DEVICE_LIMIT_REACHED");
            }

            if (userAssignmentCount > profileSettings.SWAssignmentUserLimit)
            {
                throw new EcmServerException("SW_ASSIGNMENT_USER_LIMIT_REACHED");
            }
        }

        /// <summary>
        /// Drops relations whose device is not permitted for the caller or whose user is not among
        /// the users the caller can list. The relation with UserResourceID 0 is then put back.
        /// </summary>
        private List<UserDeviceRelation>
            ListPermittedUserDeviceRelations(List<UserDeviceRelation> userDeviceRelations, WindowsIdentity identity)
        {
            // set primary UserDeviceRelation aside, since it will be added back at the end
            var primaryRelation = (from r in userDeviceRelations
                                   where r.UserResourceID == 0
                                   select r).FirstOrDefault();

            // Profiles are always taken for the ListUserDeviceRelations permission, whichever
            // public method led here.
            var profileIDs = permissionManager.ListProfileIDs("ListUserDeviceRelations", identity);

            // #1 get only deviceIDs permitted for user
            var filteredDeviceIDs = permissionManager.ListPermittedDeviceIDs(
                (from rel in userDeviceRelations
                select rel.DeviceID).Distinct(), profileIDs);

            // #2 collect the distinct user ResourceIDs of the relations
            var originalUserResourceIDs = (from r in userDeviceRelations
                                          select r.UserResourceID).Distinct();

            // #3 keep only the user ResourceIDs of currently known users
            var allLiveUsers = userInfoReader.ListUserInfos(identity, null);

            // Joining on ResourceID keeps only the IDs found in the live user list.
            var rightUserIDs = from a in originalUserResourceIDs
                               join b in allLiveUsers.Items on a equals b.ResourceID
                               select a;

            // #4 filter out remaining UserDeviceRels, now, after checking if users are in DB
            userDeviceRelations = (from d in (from rel in userDeviceRelations
                                              join devID in filteredDeviceIDs on rel.DeviceID equals devID
                                              select new { rel, devID })
                                   join usrID in rightUserIDs on d.rel.UserResourceID equals usrID
                                   select d.rel).ToList();

            // re-add 'Any User' primary relation, since it's not contained in the
            // filtered userDeviceRelations collection
            if (primaryRelation != null)
            {
                // The set-aside relation is appended after the filtered relations.
                userDeviceRelations.Add(primaryRelation);
            }

            return userDeviceRelations;
        }

        /// <summary>
        /// Throws ACCESS_DENIED unless the caller's profiles for the permission cover the device.
        /// The user is checked too only when UserResourceID is above 0, so a relation with user 0
        /// needs device access alone.
        /// </summary>
        private void AssertUserDeviceRelationAccess(string permissionName, WindowsIdentity identity,
            UserDeviceRelation userDeviceRelation)
        {
            var profileIDs = permissionManager.ListProfileIDs(permissionName, identity);

            if (!permissionManager.CheckDeviceContext(userDeviceRelation.DeviceID, profileIDs))
            {
                throw new EcmServerException("ACCESS_DENIED");
            }

            if (userDeviceRelation.UserResourceID > 0 && !permissionManager.CheckUserContext(
                userDeviceRelation.UserResourceID, profileIDs))
            {
                throw new EcmServerException("ACCESS_DENIED");
            }
        }

        /// <summary>
        /// Throws ACCESS_DENIED unless the profiles for the permission allow the given device or
        /// user; Group and any other type are always denied.
        /// </summary>
        private void AssertResourceAccess(string permissionName, WindowsIdentity identity, ResourceType resourceType,
            int resourceID)
        {
            var profileIDs = permissionManager.ListProfileIDs(permissionName, identity);

            switch (resourceType)
            {
                case ResourceType.Device:

                    if (!permissionManager.CheckDeviceContext(resourceID, profileIDs))
                    {
                        throw new EcmServerException("ACCESS_DENIED");
                    }
                    break;
                case ResourceType.User:

                    if (!permissionManager.CheckUserContext(resourceID, profileIDs))
                    {
                        throw new EcmServerException("ACCESS_DENIED");
                    }
                    break;
                case ResourceType.Group:
                default:
                    throw new EcmServerException("ACCESS_DENIED");
            }
        }

        /// <summary>
        /// Bulk form: checks all distinct device IDs in one call and all distinct user IDs in
        /// another, skipping a call when its list is empty. Entries of other types take part in
        /// neither check.
        /// </summary>
        private void AssertResourceAccess(string permissionName, WindowsIdentity identity,
            IEnumerable<ResourceInfo> resourceInfos)
        {
            var deviceIDs = resourceInfos.Where(x => x.ResourceType == ResourceType.Device).
                Select(x => x.ResourceID).Distinct().ToList();

            var userIDs = resourceInfos.Where(x => x.ResourceType == ResourceType.User).
                Select(x => x.ResourceID).Distinct().ToList();

            var profileIDs = permissionManager.ListProfileIDs(permissionName, identity);
            if (deviceIDs.Any() && !permissionManager.CheckDeviceContext(deviceIDs, profileIDs))
            {
                throw new EcmServerException("ACCESS_DENIED");
            }

            if (userIDs.Any() && !permissionManager.CheckUserContext(userIDs, profileIDs))
            {
                throw new EcmServerException("ACCESS_DENIED");
            }
        }

        /// <summary>
        /// Diagnostic log4net logger named after this class.
        /// </summary>
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    }
}
