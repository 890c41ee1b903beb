using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Dynamic;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;

using log4net;

using Velvenor.ZenveVik.Management.Common;
using Velvenor.ZenveVik.Management.Common.DeviceTypes;
using Velvenor.ZenveVik.Management.Common.Jobs;
using Velvenor.ZenveVik.Management.Common.Staging;
using Velvenor.ZenveVik.Management.Common.SysModule;
using Velvenor.ZenveVik.Management.DataAccess;
using Velvenor.ZenveVik.Management.Sccm;
using ResourceType = Velvenor.ZenveVik.Management.Common.ResourceType;
using System.Reflection;

namespace Velvenor.ZenveVik.Management.Core
{
	/// <summary>
	/// This class holds each device's staging state machine in the StagingState table. A background
	/// thread moves devices through it, job completions do too, and user calls (stage, confirm) do
	/// as well.
	/// </summary>
	public class StagingManager : Module, IStagingManagerInternal, IDisposable
    {
        #region Private/Protected Fields

        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private readonly string dbConnection;
        private readonly StagingManagerConfig stagingManagerConfig;
        private readonly IDeviceEnvironment deviceEnvironment;
        private readonly ISccmProxy sccmProxy;
        private readonly ILoggerInternal logger;
        private readonly TimeSpan timeoutDeviceCommand;

        private ManualResetEvent eventStarted;
        private bool terminated;
        private Thread thread;

        #endregion

        #region Constructors/Destructor

        public StagingManager(string dbConnection, StagingManagerConfig stagingManagerConfig,
            IDeviceEnvironment deviceEnvironment, ISccmProxy sccmProxy, ILoggerInternal logger,
            TimeSpan timeoutDeviceCommand)
        {
            if (dbConnection == null)
                throw new ArgumentNullException("dbConnection");

            if (stagingManagerConfig == null)
                throw new ArgumentNullException("stagingManagerConfig");

            if (deviceEnvironment == null)
                throw new ArgumentNullException("deviceEnvironment");

            if (sccmProxy == null)
                throw new ArgumentNullException("sccmProxy");

            if (logger == null)
                throw new ArgumentNullException("logger");

            this.dbConnection = dbConnection;
            this.stagingManagerConfig = stagingManagerConfig;
            this.deviceEnvironment = deviceEnvironment;
            this.sccmProxy = sccmProxy;
            this.logger = logger;
            this.timeoutDeviceCommand = timeoutDeviceCommand;
            eventStarted = null;
            terminated = false;
            thread = null;
        }
	    #endregion

        #region IStagingManager Implementation

        public event NewJobHandler OnNewJob;

        /// <summary>
        /// The row is only added to the caller's context. It is stored when the caller saves, and
        /// the ID must be the device ID.
        /// </summary>
        public void AddStateForNewDevice(int deviceID, ZenveVikEntities context)
        {
            if (context == null)
                throw new ArgumentNullException("context");

            // Create initial staging state for new device
            var stagingState = new DataAccess.StagingState
            {
                ID = deviceID,
                LastState = (int)StagingState.NotStaged,
                State = (int)StagingState.NotStaged,
                UserName = null,
                CollectionID = null,
                DeviceExistsInCollection = null,
                ErrorMessage = null,
                ErrorArgument = null,
                ErrorClass = null,
                ReadyToStageTime = null,
                SequenceStartTime = null,
                LatestMessageTime = null,
                TaskSequenceName = null,
                TaskSequenceID = null,
                ConfirmedManually = null
            };
            context.StagingState.Add(stagingState);
        }

        /// <summary>
        /// Only the entity is changed. The caller owns the context and must call SaveChanges.
        /// </summary>
        public void ResetState(int deviceID, ZenveVikEntities context)
        {
            if (context == null)
                throw new ArgumentNullException("context");

            // Reset staging state
            var stagingState = context.StagingState.SingleOrDefault(x => x.ID == deviceID);
            // There is no null check. A device without a StagingState row throws
            // NullReferenceException here.
            stagingState.LastState = (int)StagingState.NotStaged;
            stagingState.State = (int)StagingState.NotStaged;
            stagingState.UserName = null;
            stagingState.CollectionID = null;
            stagingState.DeviceExistsInCollection = null;
            stagingState.ErrorMessage = null;
            stagingState.ErrorArgument = null;
            stagingState.ErrorClass = null;
            stagingState.ReadyToStageTime = null;
            stagingState.SequenceStartTime = null;
            stagingState.LatestMessageTime = null;
            stagingState.TaskSequenceName = null;
            stagingState.TaskSequenceID = null;
            stagingState.ConfirmedManually = null;
        }

        /// <summary>
        /// A missing row is ignored, so deleting twice is harmless.
        /// </summary>
        public void DeleteState(int deviceID, ZenveVikEntities context)
        {
            if (context == null)
                throw new ArgumentNullException("context");

            // Delete staging state
            var stagingState = context.StagingState.SingleOrDefault(x => x.ID == deviceID);
            if (stagingState != null)
            {
                context.StagingState.Remove(stagingState);
            }
        }

        /// <summary>
        /// Start staging of devices
        /// </summary>
        /// <param name="deviceIDs">The ids of the devices to be staged</param>
        /// <param name="clearPxe">Clear pxe</param>
        /// <param name="removeFromUninstallCollection">Remove device from Uninstall collections</param>
        /// <param name="userName">The name of the user start staging of the devices</param>
        public void StageDevices(IEnumerable<int> deviceIDs, bool clearPxe, bool removeFromUninstallCollection, string userName)
        {
            if (deviceIDs == null)
                throw new ArgumentNullException("deviceIDs");

            try
            {
                // Start staging devices
                using (var context = new ZenveVikEntities(dbConnection))
                {
                    // Only devices in a rest or running state can be restaged. Devices in
                    // transitional states, such as adding to or removing from a collection or
                    // waiting for membership, are left out silently. Device IDs with no
                    // StagingState row drop out of the join.
                    IEnumerable<DataAccess.StagingState> stagingStates = (from a in deviceIDs
                                                               join b in context.StagingState.Include("Device.DeviceType") on a equals b.ID
                                                               where (b.State == (int)StagingState.NotStaged || b.State == (int)StagingState.Failed || b.State == (int)StagingState.WaitingForStaging || b.State == (int)StagingState.StagingDevice || b.State == (int)StagingState.Staged)
                                                               select new { ParameterIndexDevice = a, ObjDevice = b }).Select(a => a.ObjDevice);

                    if (stagingStates.Any())
                    {
                        var jobs = new List<AbstractJob>();
                        var logItems = new List<Tuple<int, string, string, bool>>();

                        // Start staging
                        var jobGroupID = Guid.NewGuid();
                        var now = DateTime.UtcNow;

                        foreach (var stagingState in stagingStates)
                        {
                            // A device still in the collection of an earlier staging is removed
                            // first. That delete job has RestageAfterCleanUp set to true, so
                            // CompleteDeleteDeviceFromCollectionJob calls StageDevices again once
                            // the removal succeeds.
                            if (stagingState.DeviceExistsInCollection != null &&
                                stagingState.DeviceExistsInCollection.Value)
                            {
                                stagingState.LastState = stagingState.State;
                                stagingState.State = (int)StagingState.RemovingDeviceFromCollection;

                                // Delete device from collection of previous staging
                                var deleteDeviceFromCollectionJobData = new DeleteDeviceFromCollectionJobData(stagingState.Device.Name,
                                    stagingState.CollectionID, true, clearPxe, removeFromUninstallCollection);
                                var resourceInfoDeleteDeviceFromCollectionJob = new ResourceInfo
                                {
                                    ResourceID = stagingState.ID,
                                    ResourceName = stagingState.Device.Name,
                                    ResourceType = ResourceType.Device
                                };

                                AbstractJob jobDeleteDeviceFromCollection = new DeleteDeviceFromCollectionJob(-1,
                                    resourceInfoDeleteDeviceFromCollectionJob.ResourceName, jobGroupID, userName, now,
                                    deleteDeviceFromCollectionJobData, null,
                                    resourceInfoDeleteDeviceFromCollectionJob);
                                jobs.Add(jobDeleteDeviceFromCollection);
                            }
                            else
                            {
                                // Create initial staging state
                                stagingState.LastState = stagingState.State;
                                stagingState.State = (int)StagingState.AddingDeviceToCollection;
                                stagingState.UserName = userName;
                                // The previous collection is handed to the job so the job can deal
                                // with the old membership. It must be read before CollectionID is
                                // overwritten with the device type's collection.
                                var oldCollectionID = stagingState.CollectionID;
                                stagingState.CollectionID = stagingState.Device.DeviceType.CollectionID;
                                stagingState.DeviceExistsInCollection = false;
                                stagingState.ErrorMessage = null;
                                stagingState.ErrorArgument = null;
                                stagingState.ErrorClass = null;
                                stagingState.WaitingForCollectionMembershipTime = null;
                                stagingState.ReadyToStageTime = null;
                                stagingState.SequenceStartTime = null;
                                stagingState.LatestMessageTime = null;
                                stagingState.TaskSequenceID = null;
                                stagingState.TaskSequenceName = null;
                                stagingState.ConfirmedManually = null;

                                // List uninstall collections
                                ICollection<string> uninstallCollectionIDs;
                                if (removeFromUninstallCollection)
                                {
                                    uninstallCollectionIDs = ListUninstallCollectionIDs(context, stagingState.Device.Name);
                                }
                                else
                                {
                                    uninstallCollectionIDs = new List<string>();
                                }

                                // Create staging job
                                var stageDeviceJobData = new StageDeviceJobData(stagingState.Device.Name,
                                    stagingState.Device.DeviceType.CollectionID, oldCollectionID, clearPxe, uninstallCollectionIDs);

                                string command = string.Empty;
                                var deviceEventCommand = DBManager.GetEventCommand(DeviceEventTrigger.WaitingForStageTrigger,
                                    stagingState.Device.DeviceTypeID, context);
                                if (!string.IsNullOrEmpty(deviceEventCommand))
                                {
                                    var deviceEnvironmentVariables = deviceEnvironment.CreateEnvironmentVariables(context,
                                        stagingState.Device.ID, string.Empty);
                                    deviceEnvironmentVariables.AddUserName(userName);
                                    deviceEnvironmentVariables.AddClearPxe(clearPxe);

                                    command = deviceEnvironment.Expand(deviceEnvironmentVariables.Variables, deviceEventCommand, true);
                                }

                                var resourceInfo = new ResourceInfo
                                {
                                    ResourceID = stagingState.Device.ID,
                                    ResourceName = stagingState.Device.Name,
                                    ResourceType = ResourceType.Device
                                };

                                AbstractJob jobStageDevice = new StageDeviceJob(-1, resourceInfo.ResourceName, jobGroupID,
                                    userName, now, stageDeviceJobData, command, resourceInfo);
                                jobs.Add(jobStageDevice);

                                // Create log item
                                logItems.Add(Tuple.Create(stagingState.Device.ID, stagingState.Device.Name,
                                    stagingState.Device.DeviceType.CollectionID, clearPxe));
                            }
                        }

                        // The jobs and the user-action log are sent on a background task only
                        // after the state change is stored. This way the job completion handlers
                        // find AddingDeviceToCollection already persisted.
                        if (context.SaveChanges() > 0)
                        {
                            // Complete staging
                            Action sa =
                                () => CompleteStageDevices(jobs, userName, logItems);
                            // The task is started without being awaited. Failures inside
                            // CompleteStageDevices are only logged and never reach the caller.
                            Task.Factory.StartNew(sa);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Log.Error("StageDevices failed", e);
                throw new EcmServerException("STAGE_DEVICES_FAILED", e);
            }
        }

        /// <summary>
        /// Confirm staging to be at end
        /// </summary>
        /// <param name="deviceIDs">The ids of the devices to be confirmed</param>
        /// <param name="userName">The user name who request the staging</param>
        public void ConfirmStagingStates(IEnumerable<int> deviceIDs, string userName)
        {
            if (deviceIDs == null)
                throw new ArgumentNullException("deviceIDs");

            try
            {
                Log.Debug("ConfirmStagingStates");
                using (var context = new ZenveVikEntities(dbConnection))
                {
                    IEnumerable<DataAccess.StagingState> stagingStates = (from deviceID in deviceIDs
                                                               join stagingState in context.StagingState.Include("Device.DeviceType") on deviceID equals stagingState.ID
                                                               where (stagingState.State == (int)StagingState.NotStaged || stagingState.State == (int)StagingState.Failed || stagingState.State == (int)StagingState.WaitingForStaging || stagingState.State == (int)StagingState.StagingDevice || stagingState.State == (int)StagingState.Staged)
                                                               select new { ID = deviceID, Object = stagingState }).Select(a => a.Object);
                    if (stagingStates.Any())
                    {
                        var jobs = new List<AbstractJob>();
                        var commands = new List<string>();
                        var logItems = new List<Tuple<int, string>>();

                        // Confirm staging states
                        var jobGroupID = Guid.NewGuid();
                        var now = DateTime.UtcNow;

                        // Confirming forces Staged from any allowed state, including running ones,
                        // and marks the state as ConfirmedManually.
                        foreach (var stagingState in stagingStates)
                        {
                            stagingState.LastState = stagingState.State;
                            stagingState.State = (int)StagingState.Staged;
                            stagingState.UserName = userName;
                            stagingState.ErrorMessage = null;
                            stagingState.ErrorArgument = null;
                            stagingState.ErrorClass = null;
                            stagingState.LatestMessageTime = DateTime.UtcNow;
                            stagingState.TaskSequenceName = null;
                            stagingState.TaskSequenceID = null;
                            stagingState.ConfirmedManually = true;

                            // Start delete device from collection
                            if (stagingState.DeviceExistsInCollection != null &&
                                stagingState.DeviceExistsInCollection.Value)
                            {
                                var deleteDeviceFromCollectionJobData = new DeleteDeviceFromCollectionJobData(stagingState.Device.Name,
                                    stagingState.CollectionID,
                                    false, false, false);
                                var resourceInfoDeleteDeviceFromCollectionJob = new ResourceInfo
                                {
                                    ResourceID = stagingState.ID,
                                    ResourceName = stagingState.Device.Name,
                                    ResourceType = ResourceType.Device
                                };

                                AbstractJob jobDeleteDeviceFromCollection = new DeleteDeviceFromCollectionJob(-1,
                                    resourceInfoDeleteDeviceFromCollectionJob.ResourceName, jobGroupID, userName, now,
                                    deleteDeviceFromCollectionJobData, null,
                                    resourceInfoDeleteDeviceFromCollectionJob);
                                jobs.Add(jobDeleteDeviceFromCollection);
                            }

                            // Create event command if found
                            var command = DBManager.GetEventCommand(DeviceEventTrigger.StagedTrigger,
                                stagingState.Device.DeviceTypeID, context);
                            if (!string.IsNullOrEmpty(command))
                            {
                                // Expand commands
                                var deviceEnvironmentVariables = deviceEnvironment.CreateEnvironmentVariables(context,
                                    stagingState.ID, string.Empty);
                                deviceEnvironmentVariables.AddUserName(stagingState.UserName);
                                var deviceStagingEnvironmentVariables = deviceEnvironment.CreateDeviceStagingEnvironmentVariables(stagingState);
                                // The device staging variables are built from the entity after the
                                // updates above, so they reflect the confirmed state.
                                var variables = deviceEnvironmentVariables.Variables.Union(deviceStagingEnvironmentVariables);

                                var expandedCommand = deviceEnvironment.Expand(variables, command, true);
                                commands.Add(expandedCommand);
                            }

                            logItems.Add(Tuple.Create(stagingState.ID, stagingState.Device.Name));
                        }

                        if (context.SaveChanges() > 0)
                        {
                            // Complete confirm staging state
                            Action sa =
                                () => CompleteConfirmStagingStates(jobs, commands, userName, logItems);
                            Task.Factory.StartNew(sa);
                        }
                    }
                }

                Log.Debug("ConfirmStagingStates done");
            }
            catch (Exception e)
            {
                Log.Error("ConfirmStagingStates failed", e);
                throw new EcmServerException("CONFIRM_STAGING_STATE_FAILED", e);
            }
        }

        public StagingSummaryState CreateStagingSummaryState(int? errorClass, int state)
        {
            return DoCreateStagingSummaryState(errorClass, state);
        }

        public StagingStateInfo GetStagingState(int deviceID)
        {
            try
            {
                Log.Debug("GetStagingState");
                using (var context = new ZenveVikEntities(dbConnection))
                {
                    // This looks up the device through the Device navigation, while the other
                    // methods use the StagingState ID directly.
                    var stagingState = context.StagingState.FirstOrDefault(d => d.Device.ID == deviceID);

                    if (stagingState == null)
                        throw new EcmServerException("DEVICE_NOT_FOUND");

                    var result = DoCreateStagingStateInfo(stagingState);

                    Log.Debug("GetStagingState done");

                    return result;
                }
            }
            catch (EcmServerException ecmServerException)
            {
                Log.Error("GetStagingState failed", ecmServerException);
                throw;
            }
            catch (Exception e)
            {
                Log.Error("GetStagingState failed", e);
                throw new EcmServerException("GET_STAGING_STATE_FAILED", e);
            }
        }

        public ICollection<StagingSequenceStep> ListStagingSequenceSteps(int deviceID)
        {
            try
            {
                Log.DebugFormat("ListStagingSequenceSteps, deviceID='{0}'", deviceID);
                using (var context = new ZenveVikEntities(dbConnection))
                {
                    var stagingState = context.StagingState.Include("Device").FirstOrDefault(d => d.ID == deviceID);

                    if (stagingState == null)
                        throw new EcmServerException("DEVICE_NOT_FOUND");

                    var result = new List<StagingSequenceStep>();
                    // Without ReadyToStageTime there is no SCCM run to relate to, so an empty list
                    // is returned.
                    if (stagingState.ReadyToStageTime != null)
                    {
                        var stagingSequenceSteps = sccmProxy.ListStagingSequenceSteps(stagingState.Device.Name,
                            stagingState.CollectionID, (DateTime)stagingState.ReadyToStageTime);

                        foreach (var stagingSequenceStep in stagingSequenceSteps)
                        {
                            var item = new StagingSequenceStep
                            {
                                ExecutionTime = stagingSequenceStep.ExecutionTime,
                                StepNo = stagingSequenceStep.StepNo,
                                GroupName = stagingSequenceStep.GroupName,
                                ActionName = stagingSequenceStep.ActionName,
                                StepState = StagingSequenceStepStateConverter.GetStagingSequenceStepState(stagingSequenceStep.StepState),
                                StepType = StagingSequenceStepTypeConverter.GetStagingSequenceStepType(stagingSequenceStep.StatusMessageID, stagingSequenceStep.StepNo),
                                ExitCode = stagingSequenceStep.ExitCode,
                                ExitCodeDescription = stagingSequenceStep.ExitCodeDescription,
                                StatusMessageID = stagingSequenceStep.StatusMessageID,
                                StatusMessage = stagingSequenceStep.StatusMessage,
                                ActionOutput = stagingSequenceStep.ActionOutput
                            };

                            result.Add(item);
                        }
                    }

                    Log.DebugFormat("ListStagingSequenceSteps done, Count='{0}'",
                        result.Count);

                    return result;
                }
            }
            catch (EcmServerException ecmServerException)
            {
                Log.Error("ListStagingSequenceSteps failed", ecmServerException);
                throw;
            }
            catch (Exception e)
            {
                Log.Error("ListStagingSequenceSteps failed", e);
                throw new EcmServerException("LIST_STAGING_SEQUENCE_STATES_FAILED", e);
            }
        }

        #endregion

        #region IStagingManagerInternal Implementation

        /// <summary>
        /// Job types other than StageDevice and DeleteDeviceFromCollection are ignored.
        /// </summary>
        public void CompleteJob(JobResult jobResult, AbstractJob job)
        {
            if (job == null)
                throw new ArgumentNullException("job");

            if (jobResult == null)
                throw new ArgumentNullException("jobResult");

            switch (job.JobType)
            {
                case JobType.StageDevice:
                    CompleteStageDeviceJob(job, jobResult);
                    return;
                case JobType.DeleteDeviceFromCollection:
                    CompleteDeleteDeviceFromCollectionJob(job, jobResult);
                    return;
            }
        }

        #endregion

        #region Module Implementation

        protected override void DoDispose()
        {
            Stop();
        }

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

        #endregion

        #region Protected Methods

        protected virtual StagingSummaryState DoCreateStagingSummaryState(int? errorClass, int state)
        {
            var summaryStateEx = StagingSummaryStateConverter.GetStagingSummaryState((StagingState)state,
                errorClass.HasValue ? (ErrorClass?)errorClass.Value : null);
            return summaryStateEx;
        }

        protected virtual StagingStateInfo DoCreateStagingStateInfo(DataAccess.StagingState entity)
        {
            var summaryState = CreateStagingSummaryState(entity.ErrorClass, entity.State);

            var stagingStateInfo = new StagingStateInfo
            {
                DeviceID = entity.ID,
                State = summaryState,
                ErrorMessage = entity.ErrorMessage,
                ErrorArgument = entity.ErrorArgument,
                ReadyToStageTime = entity.ReadyToStageTime,
                SequenceStartTime = entity.SequenceStartTime,
                LatestMessageTime = entity.LatestMessageTime,
                TaskSequenceName = entity.TaskSequenceName,
                TaskSequenceID = entity.TaskSequenceID,
                ConfirmedManually = entity.ConfirmedManually != null ? entity.ConfirmedManually.Value : false
            };

            return stagingStateInfo;
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Start blocks until the worker thread has begun. Calling it again while running does
        /// nothing.
        /// </summary>
        private void Start()
        {
            if (thread != null) return;

            Log.Debug("Start");
            eventStarted = new ManualResetEvent(false);
            terminated = false;
            thread = new Thread(Execute) { Name = "StagingManagerThread", Priority = ThreadPriority.Normal };
            thread.Start();
            eventStarted.WaitOne();
            eventStarted.Dispose();
            eventStarted = null;
            Log.Info("Started");
        }

        /// <summary>
        /// Stop blocks until the current Exec pass and the current sleep slice finish. The flag is
        /// cleared afterwards so a later Start can run.
        /// </summary>
        private void Stop()
        {
            if (thread == null) return;

            Log.Debug("Stop");
            terminated = true;
            thread.Join();
            thread = null;
            terminated = false;
            Log.Info("Stopped");
        }

        private void SetStagingState(StagingStateRTInfo stagingState)
        {
            if (stagingState == null)
                throw new ArgumentNullException("stagingState");

            try
            {
                Log.Debug("SetStagingState");

                using (var context = new ZenveVikEntities(dbConnection))
                {
                    var result = context.StagingState.Include("Device.DeviceType").SingleOrDefault(x =>
                        x.ID == stagingState.DeviceID);

                    if (result == null)
                        throw new EcmServerException("DEVICE_NOT_FOUND");

                    Log.DebugFormat("Device ID='{0}', Name='{1}', State='{2}', LastState='{3}', TaskSequenceState='{4}'.",
                        result.Device.ID, result.Device.Name, (StagingState)result.State, (StagingState)result.LastState, stagingState.State);

                    var deleteDeviceFromCollection = false;
                    var commands = new List<string>();
                    // The SCCM task-sequence state is mapped onto the staging state machine here.
                    // Only WaitingForStaging and StagingDevice accept updates. Any other current
                    // state throws, and in the polling loop that is only logged.
                    switch (stagingState.State)
                    {
                        // Running
                        case TaskSequenceState.Running:
                            if (result.State == (int)StagingState.WaitingForStaging ||
                                result.State == (int)StagingState.StagingDevice)
                            {
                                Log.Debug("State transition to Running.");
                                result.LastState = result.State;
                                result.State = (int)StagingState.StagingDevice;

                                result.SequenceStartTime = stagingState.SequenceStartTime;
                                result.LatestMessageTime = stagingState.LatestMessageTime;
                                result.TaskSequenceName = stagingState.TaskSequenceName;
                                result.TaskSequenceID = stagingState.TaskSequenceID;

                                // The start trigger and the removal from the collection fire only
                                // on the first Running report after WaitingForStaging. Later
                                // Running reports, StagingDevice to StagingDevice, just refresh
                                // the timestamps.
                                if (result.LastState == (int)StagingState.WaitingForStaging && result.State == (int)StagingState.StagingDevice)
                                {
                                    deleteDeviceFromCollection = result.DeviceExistsInCollection != null && result.DeviceExistsInCollection.Value;

                                    var command = DBManager.GetEventCommand(DeviceEventTrigger.StageStartedTrigger,
                                        result.Device.DeviceTypeID, context);
                                    if (!string.IsNullOrEmpty(command))
                                    {
                                        var deviceEnvironmentVariables = deviceEnvironment.CreateEnvironmentVariables(context,
                                            result.ID, string.Empty);
                                        deviceEnvironmentVariables.AddUserName(result.UserName);
                                        var deviceStagingEnvironmentVariables = deviceEnvironment.CreateDeviceStagingEnvironmentVariables(result);
                                        var variables = deviceEnvironmentVariables.Variables.Union(deviceStagingEnvironmentVariables);

                                        var expandedCommand = deviceEnvironment.Expand(variables, command, true);
                                        commands.Add(expandedCommand);
                                    }
                                }
                            }
                            else
                            {
                                Log.Error(string.Format("Staging State transition not defined '{0}'->'{1}'",
                                    (StagingState)result.State, stagingState.State));
                                throw new EcmServerException("STAGING_STATE_TRANSITION_NOT_DEFINED");
                            }
                            break;
                        // Succeeded
                        case TaskSequenceState.Staged:
                            if (result.State == (int)StagingState.WaitingForStaging ||
                                result.State == (int)StagingState.StagingDevice)
                            {
                                Log.Debug("State transition to Staged.");
                                result.LastState = result.State;
                                result.State = (int)StagingState.Staged;

                                result.SequenceStartTime = stagingState.SequenceStartTime;
                                result.LatestMessageTime = stagingState.LatestMessageTime;
                                result.TaskSequenceName = stagingState.TaskSequenceName;
                                result.TaskSequenceID = stagingState.TaskSequenceID;

                                deleteDeviceFromCollection = result.DeviceExistsInCollection != null && result.DeviceExistsInCollection.Value;

                                var command = DBManager.GetEventCommand(DeviceEventTrigger.StagedTrigger,
                                    result.Device.DeviceTypeID, context);
                                if (!string.IsNullOrEmpty(command))
                                {
                                    var deviceEnvironmentVariables = deviceEnvironment.CreateEnvironmentVariables(context, result.ID,
                                        string.Empty);
                                    deviceEnvironmentVariables.AddUserName(result.UserName);
                                    var deviceStagingEnvironmentVariables = deviceEnvironment.CreateDeviceStagingEnvironmentVariables(result);
                                    var variables = deviceEnvironmentVariables.Variables.Union(deviceStagingEnvironmentVariables);

                                    var expandedCommand = deviceEnvironment.Expand(variables, command, true);
                                    commands.Add(expandedCommand);
                                }
                            }
                            else
                            {
                                Log.Error(string.Format("Staging State transition not defined '{0}'->'{1}'",
                                    (StagingState)result.State, stagingState.State));
                                throw new EcmServerException("STAGING_STATE_TRANSITION_NOT_DEFINED");
                            }
                            break;
                        // Failed
                        case TaskSequenceState.Failed:
                            if (result.State == (int)StagingState.WaitingForStaging ||
                                result.State == (int)StagingState.StagingDevice)
                            {
                                Log.Debug("State transition to Failed.");
                                result.LastState = result.State;
                                result.State = (int)StagingState.StagingFailed;

                                result.ErrorMessage = "Staging Device failed";
                                result.ErrorArgument = stagingState.ErrorArgument;
                                result.ErrorClass = (int)stagingState.ErrorClass;
                                result.SequenceStartTime = stagingState.SequenceStartTime;
                                result.LatestMessageTime = stagingState.LatestMessageTime;
                                result.TaskSequenceName = stagingState.TaskSequenceName;
                                result.TaskSequenceID = stagingState.TaskSequenceID;

                                var command = DBManager.GetEventCommand(DeviceEventTrigger.FailedTrigger,
                                    result.Device.DeviceTypeID, context);
                                if (!string.IsNullOrEmpty(command))
                                {
                                    var deviceEnvironmentVariables = deviceEnvironment.CreateEnvironmentVariables(context, result.ID,
                                        string.Empty);
                                    deviceEnvironmentVariables.AddUserName(result.UserName);
                                    var deviceStagingEnvironmentVariables = deviceEnvironment.CreateDeviceStagingEnvironmentVariables(result);
                                    var variables = deviceEnvironmentVariables.Variables.Union(deviceStagingEnvironmentVariables);

                                    var expandedCommand = deviceEnvironment.Expand(variables, command, true);
                                    commands.Add(expandedCommand);
                                }

                                // A failed run first passes through StagingFailed and then ends in
                                // RemovingDeviceFromCollection if the device is still a collection
                                // member, or else in Failed. LastState therefore records
                                // StagingFailed, not the earlier state.
                                if (result.DeviceExistsInCollection != null)
                                {
                                    if (result.DeviceExistsInCollection.Value)
                                    {
                                        deleteDeviceFromCollection = true;
                                        result.LastState = result.State;
                                        result.State = (int)StagingState.RemovingDeviceFromCollection;
                                    }
                                    else
                                    {
                                        result.LastState = result.State;
                                        result.State = (int)StagingState.Failed;
                                    }
                                }
                                else
                                {
                                    result.LastState = result.State;
                                    result.State = (int)StagingState.Failed;
                                }
                            }
                            else
                            {
                                Log.Error(string.Format("Staging State transition not defined '{0}'->'{1}'",
                                    (StagingState)result.State, stagingState.State));
                                throw new EcmServerException("STAGING_STATE_TRANSITION_NOT_DEFINED");
                            }
                            break;
                        default:
                            Log.Error(string.Format("Invalid Staging State '{0}'",
                                stagingState.State));
                            throw new EcmServerException("INVALID_STAGING_STATE");
                    }

                    // Jobs and commands are dispatched only after the save has written changes. If
                    // nothing was saved, no side effects run.
                    if (context.SaveChanges() > 0)
                    {
                        if (deleteDeviceFromCollection)
                        {
                            // If no handler is subscribed, the removal job is dropped, yet the
                            // state was already saved.
                            if (OnNewJob != null)
                            {
                                var jobData = new DeleteDeviceFromCollectionJobData(result.Device.Name, result.CollectionID,
                                    false, false, false);
                                var resourceInfo = new ResourceInfo
                                {
                                    ResourceID = result.ID,
                                    ResourceName = result.Device.Name,
                                    ResourceType = ResourceType.Device
                                };

                                AbstractJob job = new DeleteDeviceFromCollectionJob(-1,
                                    resourceInfo.ResourceName, Guid.NewGuid(),
                                    result.UserName, DateTime.UtcNow, jobData, null, resourceInfo);

                                OnNewJob(new AbstractJob[] { job });
                            }
                        }

                        if (commands.Count() > 0)
                        {
                            HandleCommands(commands.ToArray());
                        }
                    }

                    Log.Debug("SetStagingState done");
                }
            }
            catch (EcmServerException ecmServerException)
            {
                Log.Error("SetStagingState failed", ecmServerException);
                throw;
            }
            catch (Exception e)
            {
                Log.Error("SetStagingState failed", e);
                throw new EcmServerException("SET_STAGING_STATE_FAILED", e);
            }
        }

        /// <summary>
        /// Membership is checked before progress, so a device that becomes WaitingForStaging in
        /// this pass is polled for SCCM progress in the same cycle.
        /// </summary>
        private void Exec()
        {
            Log.Debug("Exec");

            UpdateDevicesWaitingForCollectionMembership();

            UpdateStagingDevices();

            Log.Debug("Exec done");
        }

        /// <summary>
        /// The start event is set before the first pass, so Start returns while the first Exec may
        /// still be running.
        /// </summary>
        private void Execute()
        {
            eventStarted.Set();

            while (!terminated)
            {
                Exec();

                // CheckInterval is in seconds. The wait is split into 500 ms slices so Stop takes
                // effect within about half a second rather than after a full interval. Example: 30
                // s means 60 slices.
                var wait = new TimeSpan(0, 0, stagingManagerConfig.CheckInterval);

                while ((wait.TotalSeconds > 0) && (!terminated))
                {
                    var t = new TimeSpan(0, 0, 0, 0, 500);

                    Thread.Sleep(t);

                    wait = wait.Subtract(t);
                }
            }
        }

        /// <summary>
        /// This runs off the request thread. Exceptions are logged and not rethrown, so jobs may be
        /// dispatched even if writing the log fails.
        /// </summary>
        private void CompleteStageDevices(IEnumerable<AbstractJob> jobs, string userName,
            IEnumerable<Tuple<int, string, string, bool>> logItems)
        {
            try
            {
                Log.Debug("CompleteStageDevices");

                // Start collection update of devices to be staged
                if (jobs.Any())
                {
                    if (OnNewJob != null)
                    {
                        OnNewJob(jobs.ToArray());
                    }
                }

                // Log staging started
                if (logItems.Any())
                {
                    using (var context = new ZenveVikEntities(dbConnection))
                    {
                        // Change detection and validation are turned off for the bulk log inserts.
                        // This relies on logger.LogInfo adding the entities explicitly.
                        context.Configuration.AutoDetectChangesEnabled = false;
                        context.Configuration.ValidateOnSaveEnabled = false;

                        foreach (var logItem in logItems)
                        {
                            var stageDevice = new StageDeviceLogData
                            { ID = logItem.Item1, DeviceName = logItem.Item2, CollectionID = logItem.Item3, ClearPxe = logItem.Item4 };
                            logger.LogInfo(userName, ActionType.StageDevice, stageDevice.ID, stageDevice, context);
                        }
                        context.SaveChanges();
                    }
                }

                Log.Debug("CompleteStageDevices done");
            }
            catch (Exception e)
            {
                Log.Error("CompleteStageDevices failed", e);
            }
        }

        /// <summary>
        /// The order is jobs, then commands, then log entries. A failure in an earlier step stops
        /// the later ones.
        /// </summary>
        private void CompleteConfirmStagingStates(IEnumerable<AbstractJob> jobs, IEnumerable<string> commands, string userName,
            IEnumerable<Tuple<int, string>> logItems)
        {
            try
            {
                Log.Debug("CompleteConfirmStagingStates");

                // Complete confirm staging state
                if (jobs.Any())
                {
                    if (OnNewJob != null)
                    {
                        OnNewJob(jobs.ToArray());
                    }
                }

                // Trigger events
                if (commands.Any())
                {
                    HandleCommands(commands.ToArray());
                }

                // Log staging confirmed
                if (logItems.Any())
                {
                    using (var context = new ZenveVikEntities(dbConnection))
                    {
                        context.Configuration.AutoDetectChangesEnabled = false;
                        context.Configuration.ValidateOnSaveEnabled = false;

                        foreach (var logItem in logItems)
                        {
                            var stageDevice = new { ID = logItem.Item1, DeviceName = logItem.Item2 };
                            logger.LogInfo(userName, ActionType.ConfirmStagingState, stageDevice.ID, stageDevice, context);
                        }
                        context.SaveChanges();
                    }
                }

                Log.Debug("CompleteConfirmStagingStates done");
            }
            catch (Exception e)
            {
                Log.Error("CompleteConfirmStagingStates failed", e);
            }
        }

        /// <summary>
        /// Each command runs on its own task with timeoutDeviceCommand. The calls are not awaited
        /// and their results are not observed.
        /// </summary>
        private void HandleCommands(params string[] commands)
        {
            foreach (var command in commands)
            {
                Action sa = () => CommandProcess.Exec(command, timeoutDeviceCommand);
                Task.Factory.StartNew(sa);
            }
        }

        private void CompleteStageDeviceJob(AbstractJob job, JobResult jobResult)
        {
            try
            {
                Log.Debug("CompleteStageDeviceJob");
                using (var context = new ZenveVikEntities(dbConnection))
                {
                    var stagingState = context.StagingState.SingleOrDefault(x =>
                        x.ID == job.AllocatedResource.ResourceID);

                    if (stagingState == null)
                        throw new ArgumentException("DEVICE_NOT_FOUND");

                    // A completion is accepted only while the device is still in
                    // AddingDeviceToCollection. Any other state throws, and the exception is
                    // caught and logged below, so the result is lost.
                    if (stagingState.State != (int)StagingState.AddingDeviceToCollection)
                        throw new ArgumentException("INVALID_STAGING_STATE");

                    if (jobResult.Success)
                    {
                        stagingState.LastState = stagingState.State;
                        stagingState.State = (int)StagingState.WaitingForCollectionMembership;
                        // This timestamp starts the WaitingForCollectionMembershipTimeout checked
                        // in UpdateDevicesWaitingForCollectionMembership.
                        stagingState.WaitingForCollectionMembershipTime = DateTime.UtcNow;
                    }
                    else
                    {
                        stagingState.LastState = stagingState.State;
                        stagingState.State = (int)StagingState.Failed;

                        stagingState.ErrorMessage = "StageDeviceJob failed";
                        stagingState.ErrorArgument = !string.IsNullOrEmpty(jobResult.Message) ? jobResult.Message : null;
                        stagingState.ErrorClass = (int)ErrorClass.StageDeviceJob;
                    }

                    context.SaveChanges();

                    Log.Debug("CompleteStageDeviceJob done");
                }
            }
            catch (Exception e)
            {
                Log.Error("CompleteStageDeviceJob failed", e);
            }
        }

        private void CompleteDeleteDeviceFromCollectionJob(AbstractJob job, JobResult jobResult)
        {
            try
            {
                Log.Debug("CompleteDeleteDeviceFromCollectionJob");
                using (var context = new ZenveVikEntities(dbConnection))
                {
                    var stagingState = context.StagingState.SingleOrDefault(x =>
                        x.ID == job.AllocatedResource.ResourceID);

                    if (stagingState == null)
                        throw new ArgumentException("DEVICE_NOT_FOUND");

                    // Removal completes in three allowed states. StagingDevice and Staged come
                    // from cleanup during or after a run. RemovingDeviceFromCollection comes from
                    // restage, failure or timeout paths.
                    if (stagingState.State != (int)StagingState.StagingDevice &&
                        stagingState.State != (int)StagingState.Staged && stagingState.State != (int)StagingState.RemovingDeviceFromCollection)
                        throw new ArgumentException("INVALID_STAGING_STATE");

                    if (stagingState.State == (int)StagingState.StagingDevice ||
                        stagingState.State == (int)StagingState.Staged)
                    {
                        if (jobResult.Success)
                        {
                            stagingState.DeviceExistsInCollection = false;
                        }
                        else
                        {
                            stagingState.LastState = stagingState.State;
                            stagingState.State = (int)StagingState.Failed;
                            stagingState.ErrorMessage = "DeleteDeviceFromCollectionJob failed";
                            stagingState.ErrorArgument = !string.IsNullOrEmpty(jobResult.Message) ? jobResult.Message : null;
                            stagingState.ErrorClass = (int)ErrorClass.RemoveDeviceFromCollection;
                        }
                    }
                    else
                    {
                        // From RemovingDeviceFromCollection the device always ends in Failed.
                        // Membership is kept as true only when the removal itself failed, so a
                        // later StageDevices call removes it again first.
                        stagingState.LastState = stagingState.State;
                        stagingState.State = (int)StagingState.Failed;
                        stagingState.DeviceExistsInCollection = !jobResult.Success;
                    }

                    if (context.SaveChanges() > 0)
                    {
                        // The cast assumes that only DeleteDeviceFromCollection jobs reach this
                        // method, which CompleteJob ensures.
                        var jobData = job.JobData as DeleteDeviceFromCollectionJobData;
                        // Restaging goes through StageDevices. At this point the state is Failed
                        // and DeviceExistsInCollection is false, so that call takes the add path.
                        if (jobResult.Success && jobData.RestageAfterCleanUp)
                        {
                            var deviceIDs = new List<int> { job.AllocatedResource.ResourceID };
                            StageDevices(deviceIDs, jobData.ClearPxe, jobData.RemoveFromUninstallCollection, job.UserName);
                        }
                    }
                    Log.Debug("CompleteDeleteDeviceFromCollectionJob done");
                }
            }
            catch (Exception e)
            {
                Log.Error("CompleteDeleteDeviceFromCollectionJob failed", e);
            }
        }

        private ICollection<StagingStateItem> ListSccmStagingStates(IEnumerable<string> deviceNames)
        {
            ICollection<StagingStateItem> result = new List<StagingStateItem>();

            // Devices for which SCCM returns no state are left out, so in UpdateStagingDevices
            // they count only toward the timeout checks.
            foreach (var deviceName in deviceNames)
            {
                var item = sccmProxy.GetStagingState(deviceName);
                if (item != null)
                {
                    result.Add(item);
                }
            }

            return result;
        }

        /// <summary>
        /// This class carries one SCCM observation, or a synthetic timeout failure, into
        /// SetStagingState.
        /// </summary>
        private class StagingStateRTInfo
        {
            public int DeviceID { get; set; }
            public Sccm.TaskSequenceState State { get; set; }
            public string ErrorArgument { get; set; }
            public ErrorClass ErrorClass { get; set; }
            public DateTime? SequenceStartTime { get; set; }
            public DateTime? LatestMessageTime { get; set; }
            public string TaskSequenceName { get; set; }
            public string TaskSequenceID { get; set; }
        }

        private void UpdateStagingDevices()
        {
            try
            {
                Log.Debug("UpdateStagingDevices");

                using (var context = new ZenveVikEntities(dbConnection))
                {
                    var states = context.StagingState.Include("Device").Where(x => x.State == (int)StagingState.WaitingForStaging ||
                        x.State == (int)StagingState.StagingDevice).ToList();

                    if (states.Any())
                    {
                        var deviceNames = states.Select(x => x.Device.Name).Distinct().ToList();
                        var sccmStagingStates = ListSccmStagingStates(deviceNames);

                        // Device names are compared case-insensitively through ToUpper. Only SCCM
                        // runs that started at or after ReadyToStageTime count, so task sequences
                        // from an earlier staging are ignored. An entry passes only if its message
                        // is newer than the last one stored, so repeated polls of the same message
                        // do not re-enter SetStagingState.
                        var stagingStatesRt = (from a in states
                                               join b in sccmStagingStates on a.Device.Name.ToUpper() equals b.DeviceName.ToUpper()
                                               where b.TaskSequenceStartTime >= a.ReadyToStageTime &&
                                                   (a.LatestMessageTime == null || a.LatestMessageTime < b.LatestMessageTime)
                                               select new
                                               {
                                                   a,
                                                   b
                                               }).Select(mm =>
                                           new StagingStateRTInfo
                                           {
                                               DeviceID = mm.a.Device.ID,
                                               State = mm.b.TaskSequenceState,
                                               ErrorArgument = mm.b.TaskSequenceState == Sccm.TaskSequenceState.Failed ? "Error occurred while running task sequence" : null,
                                               ErrorClass = ErrorClass.SccmError,
                                               SequenceStartTime = mm.b.TaskSequenceStartTime,
                                               LatestMessageTime = mm.b.LatestMessageTime,
                                               TaskSequenceName = mm.b.TaskSequenceName,
                                               TaskSequenceID = mm.b.TaskSequenceID
                                           });

                        // Each entry is saved through its own context inside SetStagingState, so
                        // the entries can run in parallel. Because stagingStatesRt is a deferred
                        // query, it is enumerated again for restDeviceIDs below. A device with
                        // several SCCM matches yields several entries here.
                        stagingStatesRt.AsParallel().ForAll(x =>
                        {
                            SetStagingState(x);
                        });

                        // Only devices that got no newer SCCM message this cycle are timeout
                        // candidates. Without this step, a device that just reported progress
                        // could also be failed by timeout in the same pass.
                        var restDeviceIDs = states.Select(x => x.Device.ID).Except(stagingStatesRt.Select(y => y.DeviceID));

                        var now = DateTime.UtcNow;

                        // Fail devices whose task sequence did not start in time
                        (from a in states
                         join b in restDeviceIDs on a.Device.ID equals b
                         where a.LatestMessageTime == null &&
                         a.ReadyToStageTime.Value.AddSeconds(stagingManagerConfig.StagingStartTimeout) <= now
                         select new
                         {
                             a
                         }).Select(m => new StagingStateRTInfo
                         {
                             DeviceID = m.a.Device.ID,
                             State = Sccm.TaskSequenceState.Failed,
                             ErrorArgument = "StagingStartTimeout",
                             ErrorClass = ErrorClass.Unknown,
                         }).AsParallel().ForAll(x =>
                         {
                             SetStagingState(x);
                         });

                        // Fail devices whose task sequence sent no message in time
                        (from a in states
                         join b in restDeviceIDs on a.Device.ID equals b
                         where a.LatestMessageTime != null &&
                         a.LatestMessageTime.Value.AddSeconds(stagingManagerConfig.StagingTimeout) <= now
                         select new
                         {
                             a
                         }).Select(m => new StagingStateRTInfo
                         {
                             DeviceID = m.a.Device.ID,
                             State = Sccm.TaskSequenceState.Failed,
                             ErrorArgument = "StagingTimeout",
                             ErrorClass = ErrorClass.Unknown,
                         }).AsParallel().ForAll(x =>
                         {
                             SetStagingState(x);
                         });
                    }
                }

                Log.Debug("UpdateStagingDevices done");
            }
            catch (Exception e)
            {
                Log.Error("UpdateStagingDevices failed", e);
            }
        }

        private void UpdateDevicesWaitingForCollectionMembership()
        {
            try
            {
                Log.Debug("UpdateDevicesWaitingForCollectionMembership");
                using (var context = new ZenveVikEntities(dbConnection))
                {
                    var states = context.StagingState.Include("Device.DeviceType").Where(x => x.State == (int)StagingState.WaitingForCollectionMembership).ToList();

                    if (states.Any())
                    {
                        var now = DateTime.UtcNow;
                        var jobs = new List<AbstractJob>();
                        var commands = new List<string>();
                        foreach (var state in states)
                        {
                            Log.DebugFormat("Device ID='{0}', Name='{1}', State='{2}', LastState='{3}'.",
                                state.Device.ID, state.Device.Name, (StagingState)state.State, (StagingState)state.LastState);

                            // A null WaitingForCollectionMembershipTime never times out. Example:
                            // with the time set at 09:00:00 and a timeout of 900, the device fails
                            // from 09:15:00 on.
                            if (state.WaitingForCollectionMembershipTime != null &&
                                state.WaitingForCollectionMembershipTime.Value.AddSeconds(stagingManagerConfig.WaitingForCollectionMembershipTimeout) <= now)
                            {
                                Log.Debug("State transition to Failed.");
                                state.LastState = state.State;
                                // StagingFailed is set first so that the failure is visible to the
                                // staging variables built for the event command. The state is then
                                // overwritten with RemovingDeviceFromCollection below.
                                state.State = (int)StagingState.StagingFailed;

                                state.ErrorMessage = "Staging Device failed";
                                state.ErrorArgument = "WaitingForCollectionMembershipTimeout";
                                state.ErrorClass = (int)ErrorClass.Unknown;

                                var command = DBManager.GetEventCommand(DeviceEventTrigger.FailedTrigger,
                                    state.Device.DeviceTypeID, context);
                                if (!string.IsNullOrEmpty(command))
                                {
                                    var deviceEnvironmentVariables = deviceEnvironment.CreateEnvironmentVariables(context, state.ID,
                                        string.Empty);
                                    deviceEnvironmentVariables.AddUserName(state.UserName);
                                    var deviceStagingEnvironmentVariables = deviceEnvironment.CreateDeviceStagingEnvironmentVariables(state);
                                    var variables = deviceEnvironmentVariables.Variables.Union(deviceStagingEnvironmentVariables);

                                    var expandedCommand = deviceEnvironment.Expand(variables, command, true);
                                    commands.Add(expandedCommand);
                                }

                                // Remove device from collection
                                var jobData = new DeleteDeviceFromCollectionJobData(state.Device.Name, state.CollectionID,
                                    false, false, false);
                                var resourceInfo = new ResourceInfo
                                {
                                    ResourceID = state.ID,
                                    ResourceName = state.Device.Name,
                                    ResourceType = ResourceType.Device
                                };

                                AbstractJob job = new DeleteDeviceFromCollectionJob(-1,
                                    resourceInfo.ResourceName, Guid.NewGuid(),
                                    state.UserName, now, jobData, null, resourceInfo);

                                jobs.Add(job);

                                state.LastState = state.State;
                                state.State = (int)StagingState.RemovingDeviceFromCollection;
                            }
                            else
                            {
                                if (sccmProxy.CheckDeviceExistsInCollection(state.Device.Name, state.CollectionID))
                                {
                                    Log.DebugFormat("State transition to ReadyToStage. ReadyToStageTime='{0}'.",
                                        DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss"));
                                    state.LastState = state.State;
                                    state.State = (int)StagingState.WaitingForStaging;
                                    state.DeviceExistsInCollection = true;
                                    // This marks the start of the window used by
                                    // UpdateStagingDevices. SCCM runs that started before this
                                    // moment are ignored there.
                                    state.ReadyToStageTime = DateTime.UtcNow;

                                    var command = DBManager.GetEventCommand(DeviceEventTrigger.WaitingForStagingAppliedTrigger,
                                        state.Device.DeviceTypeID, context);
                                    if (!string.IsNullOrEmpty(command))
                                    {
                                        var deviceEnvironmentVariables = deviceEnvironment.CreateEnvironmentVariables(context, state.ID,
                                            string.Empty);
                                        deviceEnvironmentVariables.AddUserName(state.UserName);
                                        var deviceStagingEnvironmentVariables = deviceEnvironment.CreateDeviceStagingEnvironmentVariables(state);
                                        var variables = deviceEnvironmentVariables.Variables.Union(deviceStagingEnvironmentVariables);

                                        var expandedCommand = deviceEnvironment.Expand(variables, command, true);
                                        commands.Add(expandedCommand);
                                    }
                                }
                                else
                                {
                                    Log.DebugFormat("Device not found in collection='{0}'.",
                                        state.CollectionID);
                                    if (stagingManagerConfig.RefreshStagingCollection)
                                    {
                                        try
                                        {
                                            // A failed refresh is swallowed so that one collection
                                            // does not stop the other devices from being checked.
                                            // The device stays waiting until the timeout.
                                            sccmProxy.RefreshCollection(state.CollectionID, false);
                                        }
                                        catch (Exception)
                                        {
                                        }
                                    }
                                }
                            }
                        }

                        // All devices are written in one save. Jobs and commands are issued only
                        // if that save succeeds.
                        if (context.SaveChanges() > 0)
                        {
                            if (OnNewJob != null && jobs.Count > 0)
                                OnNewJob(jobs.ToArray());

                            if (commands.Count() > 0)
                            {
                                HandleCommands(commands.ToArray());
                            }
                        }
                    }
                }

                Log.Debug("UpdateDevicesWaitingForCollectionMembership done");
            }
            catch (Exception e)
            {
                Log.Error("UpdateDevicesWaitingForCollectionMembership failed", e);
            }
        }

        private ICollection<string> ListUninstallCollectionIDs(ZenveVikEntities context, string deviceName)
        {
            var result = new List<string>();
            // List the collections the device is a direct member of
            var collections = sccmProxy.ListDirectCollectionMembershipItems(deviceName);

            // A device with no direct memberships skips the pattern query completely.
            if (collections.Any())
            {
                var patterns = from x in context.SoftwareCollectionType
                               where x.CollectionType == (int)Common.Software.MemberType.Device
                               select x.RegexUninstallCollection;

                foreach (var pattern in patterns)
                {
                    // Each pattern is matched case-insensitively against collection names. A
                    // collection matching several patterns is added again and again, and Distinct
                    // below removes the duplicates, also case-insensitively.
                    var items = from x in collections
                                where new Regex(pattern, RegexOptions.IgnoreCase).IsMatch(x.CollectionName)
                                select x.CollectionID;

                    result.AddRange(items);
                }
            }

            return result.Distinct(StringComparer.InvariantCultureIgnoreCase).ToList();
        }
		#endregion
	}
}
