using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Management;
using System.Reflection;
using System.Text;
using System.Threading;
using Velvenor.ZenveVik.Management.Common;
using Velvenor.ZenveVik.Management.Common.DeviceActions;
using Velvenor.ZenveVik.Management.DataAccess;
using log4net;
using DeviceAction = Velvenor.ZenveVik.Management.Common.DeviceActions.DeviceAction;
using DeviceActionResult = Velvenor.ZenveVik.Management.Common.DeviceActions.DeviceActionResult;

namespace Velvenor.ZenveVik.Management.Core
{
    internal class DeviceActionManager : Module, IDeviceActionManagerInternal
    {
        class ProcessItem
        {
            public int ProcessID { get; set; }
            public int DeviceActionResultID { get; set; }
            public Timer Timer { get; set; }
            public string ErrorMessage { get; set; }
        }

        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private readonly string dbConnection;
        private readonly IDeviceEnvironment deviceEnvironment;
        private readonly ILoggerInternal logger;
        private readonly List<ProcessItem> processItems;

        public DeviceActionManager(string dbConnection, IDeviceEnvironment deviceEnvironment, ILoggerInternal logger)
        {
            if (dbConnection == null)
            {
                throw new ArgumentNullException("dbConnection");
            }
            if (deviceEnvironment == null)
            {
                throw new ArgumentNullException("deviceEnvironment");
            }
            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }

            this.dbConnection = dbConnection;
            this.deviceEnvironment = deviceEnvironment;
            this.logger = logger;
            processItems = new List<ProcessItem>();
        }

        public void Add(ZenveVikEntities context, DeviceAction deviceAction)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }
            if (deviceAction == null)
            {
                throw new ArgumentNullException("deviceAction");
            }

            if (deviceAction.Type == DeviceActionType.BuiltIn)
            {
                throw new EcmServerException("ADDING_BUILTIN_DEVICE_ACTION_NOT_ALLOWED");
            }

            if (DeviceActionNameExists(context, deviceAction.Name, -1, deviceAction.DeviceTypeID))
            {
                throw new EcmServerException("DEVICE_ACTION_NAME_ALREADY_EXISTS");
            }

            var entity = new DataAccess.DeviceAction
            {
                Name = deviceAction.Name,
                Command = deviceAction.Command,
                Timeout = deviceAction.Timeout.HasValue ? (long?)(int)deviceAction.Timeout.Value.TotalSeconds : null,
                Context = (int)deviceAction.Context,
                BuiltIn = deviceAction.Type == DeviceActionType.BuiltIn,
                GroupName = deviceAction.GroupName,
                DeviceTypeID = deviceAction.DeviceTypeID
            };

            context.DeviceAction.Add(entity);
        }

        public void DeleteByDeviceType(ZenveVikEntities context, int deviceTypeID)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            var deviceActionIDs = context.DeviceAction.Where(d => d.DeviceTypeID == deviceTypeID).Select(d => d.ID);

            Delete(context, deviceActionIDs);

            Log.DebugFormat("DeleteByDeviceType done, DeviceTypeID='{0}' Count='{1}'", deviceTypeID, deviceActionIDs.Count());
        }

        public void DeleteByDevice(ZenveVikEntities context, int deviceID)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            var deviceActionResults = context.DeviceActionResult.Where(x => x.DeviceID == deviceID);
            DeleteResults(context, deviceActionResults);
        }

        public DeviceActionResult ExecDeviceAction(int deviceActionID, int deviceID, string userName)
        {
            try
            {
                Log.Debug("ExecDeviceAction");

                using (var context = new ZenveVikEntities(dbConnection))
                {
                    var entity = context.DeviceAction.SingleOrDefault(x => x.ID == deviceActionID);
                    if (entity == null)
                    {
                        throw new EcmServerException("DEVICE_ACTION_NOT_FOUND");
                    }

                    var device = context.Device.SingleOrDefault(x => x.ID == deviceID);
                    if (device == null)
                    {
                        throw new EcmServerException("DEVICE_NOT_FOUND");
                    }

                    var deviceAction = GetDeviceAction(entity);
                    if (deviceAction.Context != DeviceActionContext.Server)
                    {
                        throw new EcmServerException("INVALID_DEVICE_ACTION_CONTEXT");
                    }

                    var variables = deviceEnvironment.CreateEnvironmentVariables(context, device.ID, "");
                    variables.AddUserName(userName);
                    var commandExpanded = deviceEnvironment.Expand(variables.Variables, deviceAction.Command, true);
                    var startInfo = new ProcessStartInfo("cmd.exe", string.Format(@"/c {0}", commandExpanded))
                    {
                        RedirectStandardOutput = true,
                        RedirectStandardError = true,
                        StandardOutputEncoding = Encoding.GetEncoding(850),
                        StandardErrorEncoding = Encoding.GetEncoding(850),
                        UseShellExecute = false,
                        CreateNoWindow = true,
                        ErrorDialog = false,
                    };
                    var process = new Process
                        {
                            StartInfo = startInfo,
                            EnableRaisingEvents = true
                        };

                    process.OutputDataReceived += ProcessOutputDataReceived;
                    process.ErrorDataReceived += ProcessErrorDataReceived;
                    process.Exited += ProcessExited;

                    // add timer to kill process on timeout
                    var deviceActionTimeout = deviceAction.Timeout.HasValue ?
                                                    deviceAction.Timeout.Value :
                                                    TimeSpan.FromSeconds(10);
                    if (deviceAction.Timeout.HasValue == false)
                    {
                        Log.WarnFormat("Timeout on DeviceAction not defined, set default timeout '{0}'",
                                        deviceActionTimeout);
                    }

                    var entityResult = AddDeviceActionResult(deviceAction.ID,
                                                      device.ID,
                                                      userName,
                                                      commandExpanded,
                                                      deviceActionTimeout,
                                                      DeviceActionState.Running,
                                                      DateTime.UtcNow);
                    if (entityResult == null)
                    {
                        throw new EcmServerException("PREPARE_EXECUTE_DEVICE_ACTION_FAILED");
                    }

                    if (process.Start() == false)
                    {
                        UpdateDeviceActionResult(entityResult.ID, DeviceActionState.Failed, "start DeviceAction failed");
                        throw new EcmServerException("START_DEVICE_ACTION_FAILED");
                    }

                    var timer = new Timer(TimerElapsed, process.Id, deviceActionTimeout, new TimeSpan(0L));
                    var processItem = new ProcessItem
                    {
                        DeviceActionResultID = entityResult.ID,
                        ProcessID = process.Id,
                        Timer = timer,
                        ErrorMessage = null
                    };
                    lock (processItems)
                    {
                        processItems.Add(processItem);
                    }

                    // read the output once the process is known, so that a quick command's output is kept
                    process.BeginOutputReadLine();
                    process.BeginErrorReadLine();

                    var result = CreateDeviceActionResult(entityResult);
                    Log.DebugFormat("ExecDeviceAction done, ProcessID='{0}' Command='{1}' Timeout='{2}' ",
                                    process.Id,
                                    commandExpanded,
                                    deviceActionTimeout);

                    // audit log
                    var deviceActionLogData = new DeviceActionLogData
                    {
                        ID = device.ID,
                        DeviceName = device.Name,
                        DeviceAction = deviceAction,
                        CommandExpanded = commandExpanded
                    };
                    logger.LogInfo(userName, ActionType.ExecDeviceAction, device.ID, deviceActionLogData);

                    // return device action result with pending state
                    return result;
                }
            }
            catch (EcmServerException e)
            {
                Log.Error("ExecDeviceAction failed", e);
                throw;
            }
            catch (Exception e)
            {
                Log.Error("ExecDeviceAction failed", e);
                throw new EcmServerException("EXEC_DEVICE_ACTION_FAILED");
            }
        }

        public DeviceAction GetDeviceAction(int deviceActionID)
        {
            try
            {
                using (var context = new ZenveVikEntities(dbConnection))
                {
                    var deviceAction = context.DeviceAction.Where(d => d.ID == deviceActionID)
                                                           .ToList()
                                                           .Select(DeviceActionManager.GetDeviceAction)
                                                           .FirstOrDefault();
                    Log.DebugFormat("GetDeviceAction done, DeviceActionID='{0}'", deviceActionID);
                    return deviceAction;
                }
            }
            catch (Exception e)
            {
                Log.Error("GetDeviceAction failed", e);
                throw new EcmServerException("GET_DEVICE_ACTION_FAILED");
            }
        }

        public DeviceActionResult GetDeviceActionResult(int deviceActionResultID)
        {
            try
            {
                Log.Debug("GetDeviceActionResult");

                using (var context = new ZenveVikEntities(dbConnection))
                {
                    var deviceActionResult = context.DeviceActionResult
                                                    .Include("DeviceActionOutput")
                                                    .SingleOrDefault(x => x.ID == deviceActionResultID);

                    if (deviceActionResult == null)
                    {
                        throw new EcmServerException("DEVICE_ACTION_RESULT_NOT_FOUND");
                    }

                    IEnumerable<OutputItem> outputItems = deviceActionResult.DeviceActionOutput
                                                                            .Where(x => x.DeviceActionResultID == deviceActionResultID)
                                                                            .OrderBy(x => x.ID)
                                                                            .Select(x => new OutputItem
                                                                                {
                                                                                    ID = x.ID,
                                                                                    Type = (OutputType)x.Type,
                                                                                    Data = x.Data
                                                                                });

                    var result = CreateDeviceActionResult(deviceActionResult, outputItems);
                    Log.DebugFormat("GetDeviceActionResult done, DeviceActionResultID='{0}'", deviceActionResultID);
                    return result;
                }
            }
            catch (EcmServerException e)
            {
                Log.Error("GetDeviceActionResult failed", e);
                throw;
            }
            catch (Exception e)
            {
                Log.Error("GetDeviceActionResult failed", e);
                throw new EcmServerException("GET_DEVICE_ACTION_RESULT_FAILED");
            }
        }

        public IEnumerable<DeviceAction> CreateInitialDeviceActions()
        {
            try
            {
                var deviceActions = new List<DeviceAction>();
                using (var context = new ZenveVikEntities(dbConnection))
                {
                    foreach (var entity in context.DeviceAction.Where(x => x.BuiltIn))
                    {
                        var deviceAction = GetDeviceAction(entity);
                        deviceAction.ID = 0; // new device action -> new ID
                        deviceAction.Type = DeviceActionType.Default; // set device action to default to save it
                        deviceActions.Add(deviceAction);
                    }
                    return deviceActions;
                }
            }
            catch (EcmServerException e)
            {
                Log.Error("CreateInitialDeviceActions failed", e);
                throw;
            }
            catch (Exception e)
            {
                Log.Error("CreateInitialDeviceActions failed", e);
                throw new EcmServerException("CREATE_INITIAL_DEVICE_ACTIONS_FAILED", e);
            }
        }

        public IEnumerable<DeviceAction> ListDeviceActions(ZenveVikEntities context, int deviceTypeID)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            Log.Debug("ListDeviceActions");

            var deviceActions = (from x in context.DeviceAction
                                                  .Where(d => d.DeviceTypeID.HasValue &&
                                                              d.DeviceTypeID.Value == deviceTypeID)
                                                  .AsParallel()
                                 select GetDeviceAction(x))
                                 .OrderBy(x => x.ID)
                                 .ToList();

            Log.DebugFormat("ListDeviceActions done, DeviceTypeID='{0}' Count='{1}'", deviceTypeID, deviceActions.Count());
            return deviceActions;
        }

        public IEnumerable<DeviceAction> ListDeviceActions(ZenveVikEntities context, IEnumerable<int> deviceTypeIDs)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            Log.Debug("ListDeviceActions");
            IEnumerable<DataAccess.DeviceAction> deviceActionEntities =
                    from a in deviceTypeIDs
                    join b in context.DeviceAction on a equals b.DeviceTypeID
                    select b;
            var deviceActions = deviceActionEntities.AsParallel()
                                                    .Select(DeviceActionManager.GetDeviceAction)
                                                    .ToList();
            Log.DebugFormat("ListDeviceActions done, Count='{0}'", deviceActions.Count());
            return deviceActions;
        }

        public void Update(ZenveVikEntities context, IEnumerable<DeviceAction> deviceActions, IEnumerable<DeviceAction> oldDeviceActions)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }
            if (deviceActions == null)
            {
                throw new ArgumentNullException("deviceActions");
            }
            if (oldDeviceActions == null)
            {
                throw new ArgumentNullException("oldDeviceActions");
            }

            Log.Debug("Update DeviceActions");

            // values in oldDeviceActions but not in deviceActions -> delete
            var deleteIDs = from x in oldDeviceActions
                            where
                                deviceActions.Where(d => d.ID > 0)
                            .Select(d => d.ID)
                            .Contains(x.ID) == false
                            select x.ID;
            // old (a) and changed (b) values -> update
            var updateValues = from a in oldDeviceActions
                               join b in deviceActions on a.ID equals b.ID
                               where a.Equals(b) == false
                               select b;
            // new values -> add
            var addValues = deviceActions.Where(x => x.ID <= 0);

            Delete(context, deleteIDs);
            foreach (var update in updateValues)
            {
                Update(update, context);
            }
            foreach (var add in addValues)
            {
                Add(context, add);
            }

            Log.Debug("Update DeviceActions done");
        }

        protected override void DoDispose()
        {
            lock (processItems)
            {
                foreach (var processItem in processItems)
                {
                    Log.DebugFormat("Terminate process, ProcessID='{0}'", processItem.ProcessID);
                    processItem.ErrorMessage = @"DeviceActionManager stopped";
                    KillProcessTree(processItem.ProcessID);
                }
            }
        }

        private static DeviceAction GetDeviceAction(DataAccess.DeviceAction entity)
        {
            var deviceAction = new DeviceAction
            {
                ID = entity.ID,
                Name = entity.Name,
                Command = entity.Command,
                Timeout = entity.Timeout.HasValue ? TimeSpan.FromSeconds(entity.Timeout.Value) : (TimeSpan?)null,
                Context = (DeviceActionContext)entity.Context,
                GroupName = entity.GroupName,
                Type = entity.BuiltIn ? DeviceActionType.BuiltIn : DeviceActionType.Default,
                DeviceTypeID = entity.DeviceTypeID
            };
            return deviceAction;
        }

        private static DeviceActionResult CreateDeviceActionResult(DataAccess.DeviceActionResult entity, IEnumerable<OutputItem> outputItems=null)
        {
            var result = new DeviceActionResult
            {
                ID = entity.ID,
                DeviceActionID = entity.DeviceActionID,
                DeviceID = entity.DeviceID,
                UserName = entity.UserName,
                Command = entity.Command,
                Timeout = TimeSpan.FromSeconds(entity.Timeout),
                State = (DeviceActionState)entity.State,
                ErrorMessage = entity.ErrorMessage,
                StartTime = entity.StartTime,
                ExitTime = entity.ExitTime,
                ExitCode = entity.ExitCode,
                OutputItems = outputItems != null && outputItems.Any() ? outputItems.ToList() : null
            };
            return result;
        }

        private static void Update(DeviceAction deviceAction, ZenveVikEntities context)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }
            if (deviceAction == null)
            {
                throw new ArgumentNullException("deviceAction");
            }

            if (DeviceActionNameExists(context, deviceAction.Name, deviceAction.ID, deviceAction.DeviceTypeID))
            {
                throw new EcmServerException("DEVICE_ACTION_NAME_ALREADY_EXISTS");
            }

            if (deviceAction.Type == DeviceActionType.BuiltIn)
            {
                throw new EcmServerException("ADDING_BUILTIN_DEVICE_ACTION_NOT_ALLOWED");
            }
            var entity = context.DeviceAction.SingleOrDefault(x => x.ID == deviceAction.ID);
            if (entity.BuiltIn)
            {
                throw new EcmServerException("BUILTIN_DEVICE_ACTION_NOT_EDITABLE");
            }

            entity.ID = deviceAction.ID;
            entity.Name = deviceAction.Name;
            entity.Command = deviceAction.Command;
            entity.Timeout = deviceAction.Timeout.HasValue ? (long?)(int)deviceAction.Timeout.Value.TotalSeconds : null;
            entity.Context = (int)deviceAction.Context;
            entity.BuiltIn = false;
            entity.GroupName = deviceAction.GroupName;
            entity.DeviceTypeID = deviceAction.DeviceTypeID;

            Log.DebugFormat("DeviceAction updated, ID='{0}'", deviceAction.ID);
        }

        private static void Delete(ZenveVikEntities context, IEnumerable<int> deviceActionIDs)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }
            if (deviceActionIDs == null)
            {
                throw new ArgumentNullException("deviceActionIDs");
            }

            // remove results
            DeleteResults(context, deviceActionIDs);

            // remove device actions
            var deviceActions = from a in context.DeviceAction
                                join b in deviceActionIDs on a.ID equals b
                                select a;
            if (deviceActions.Any(x => x.BuiltIn))
            {
                throw new EcmServerException("REMOVING_BUILTIN_DEVICE_ACTION_NOT_ALLOWED");
            }
            foreach (var deviceAction in deviceActions)
            {
                context.DeviceAction.Remove(deviceAction);
            }
        }

        private static void DeleteResults(ZenveVikEntities context, IEnumerable<int> deviceActionIDs)
        {
            var deviceActionResults = from a in context.DeviceActionResult
                                      join b in deviceActionIDs on a.DeviceActionID equals b
                                      select a;
            DeleteResults(context, deviceActionResults);
        }

        private static void DeleteResults(ZenveVikEntities context, IQueryable<DataAccess.DeviceActionResult> deviceActionResults)
        {
            // remove action outputs
            var deviceActionOutputs = from a in context.DeviceActionOutput
                                      join b in deviceActionResults on a.DeviceActionResultID equals b.ID
                                      select a;
            Log.Debug("DeleteDeviceActionOutputItems");
            foreach (var deviceActionOutput in deviceActionOutputs)
            {
                context.DeviceActionOutput.Remove(deviceActionOutput);
            }
            Log.DebugFormat("DeleteDeviceActionOutputItems done, Count='{0}'", deviceActionOutputs.Count());

            // remove action results
            Log.Debug("DeleteDeviceActionResultItems");
            foreach (var deviceActionResult in deviceActionResults)
            {
                context.DeviceActionResult.Remove(deviceActionResult);
            }
            Log.DebugFormat("DeleteDeviceActionResultItems done, Count='{0}'", deviceActionResults.Count());
        }

        private static bool DeviceActionNameExists(ZenveVikEntities context, string name, int id, int? deviceTypeID)
        {
            var deviceActions = context.DeviceAction
                                       .Where(d => d.Name.Equals(name, StringComparison.InvariantCultureIgnoreCase) &&
                                                   d.ID != id);
            if (deviceTypeID.HasValue)
            {
                // same device action names are allowed on different devices
                return deviceActions.Where(d => d.DeviceTypeID == deviceTypeID).Count() > 0;
            }
            return deviceActions.Count() > 0;
        }

        private void TimerElapsed(object data)
        {
            var processID = (int)data;

            lock (processItems)
            {
                var processItem = processItems.SingleOrDefault(x => x.ProcessID == processID);
                if (processItem != null)
                {
                    Log.DebugFormat("Timout reached. Terminate process, ProcessID='{0}'", processItem.ProcessID);
                    processItem.ErrorMessage = @"Timeout reached";
                    KillProcessTree(processItem.ProcessID);
                }
            }
        }

        private static void KillProcessTree(int pid)
        {
            // find child processes
            var searcher = new ManagementObjectSearcher(@"Select * From Win32_Process Where ParentProcessID=" + pid);
            foreach (var childObject in searcher.Get())
            {
                // kill child processes
                KillProcessTree(Convert.ToInt32(childObject["ProcessID"]));
            }

            try
            {
                // kill parent process
                var process = Process.GetProcessById(pid);
                if (process.HasExited == false)
                {
                    process.Kill();
                }
            }
            catch (Exception)
            {
            }
        }

        private DataAccess.DeviceActionResult AddDeviceActionResult(int deviceActionID,
                                             int deviceID,
                                             string userName,
                                             string command,
                                             TimeSpan timeout,
                                             DeviceActionState state,
                                             DateTime startTime)
        {
            try
            {
                using (var context = new ZenveVikEntities(dbConnection))
                {
                    var entity = new DataAccess.DeviceActionResult
                    {
                        DeviceActionID = deviceActionID,
                        DeviceID = deviceID,
                        UserName = userName,
                        Command = command,
                        Timeout = (int)timeout.TotalSeconds,
                        State = (int)state,
                        StartTime = startTime
                    };

                    context.DeviceActionResult.Add(entity);
                    context.SaveChanges();
                    return entity;
                }
            }
            catch (Exception e)
            {
                Log.Error("AddDeviceActionResult failed", e);
                return null;
            }
        }

        private bool UpdateDeviceActionResult(int deviceActionResultID,
                                              DeviceActionState state,
                                              string errorMessage,
                                              DateTime? exitTime = null,
                                              int? exitCode = null)
        {
            try
            {
                using (var context = new ZenveVikEntities(dbConnection))
                {
                    var deviceActionResult = context.DeviceActionResult
                                                    .SingleOrDefault(x => x.ID == deviceActionResultID);

                    if (deviceActionResult == null)
                    {
                        Log.Error("DeviceActionResult not found");
                        return false;
                    }

                    deviceActionResult.State = (int)state;
                    deviceActionResult.ErrorMessage = errorMessage;
                    deviceActionResult.ExitTime = exitTime;
                    deviceActionResult.ExitCode = exitCode;

                    return context.SaveChanges() > 0;
                }
            }
            catch (Exception e)
            {
                Log.Error("UpdateDeviceActionResult failed", e);
                return false;
            }
        }

        private int AddDeviceActionOutput(int deviceActionResultID, string data, OutputType type)
        {
            try
            {
                using (var context = new ZenveVikEntities(dbConnection))
                {
                    var entity = new DataAccess.DeviceActionOutput
                    {
                        DeviceActionResultID = deviceActionResultID,
                        Type = (int)type,
                        Data = data
                    };

                    context.DeviceActionOutput.Add(entity);
                    context.SaveChanges();
                    return entity.ID;
                }
            }
            catch (Exception e)
            {
                Log.Error("AddDeviceActionOutput failed", e);
                return -1;
            }
        }

        private void HandleDeviceActionOutput(object sender, DataReceivedEventArgs e, OutputType type)
        {
            var process = sender as Process;
            if (process == null)
            {
                return;
            }

            int? pID = null;
            try
            {
                pID = process.Id;
            }
            catch (Exception)
            {
                // process may be terminated in the meanwhile
            }
            if (pID.HasValue == false)
            {
                return;
            }


            if (e.Data == null)
            {
                return;
            }

            lock (processItems)
            {
                var processItem = processItems.SingleOrDefault(x => x.ProcessID == pID.Value);
                if (processItem != null)
                {
                    var trimmedData = e.Data.Trim();
                    if (string.IsNullOrEmpty(trimmedData) == false)
                    {
                        AddDeviceActionOutput(processItem.DeviceActionResultID, trimmedData, type);
                    }
                }
            }
        }

        private void ProcessErrorDataReceived(object sender, DataReceivedEventArgs e)
        {
            HandleDeviceActionOutput(sender, e, OutputType.Error);
        }

        private void ProcessOutputDataReceived(object sender, DataReceivedEventArgs e)
        {
            HandleDeviceActionOutput(sender, e, OutputType.Output);
        }

        private void ProcessExited(object sender, EventArgs e)
        {
            var process = sender as Process;
            if (process == null)
            {
                return;
            }

            Log.DebugFormat("Process terminated, ProcessID='{0}'", process.Id);

            // display remaining output 
            for (int n = 0; n < 30; n++)
            {
                Thread.Sleep(100);
            }

            lock (processItems)
            {
                var processItem = processItems.SingleOrDefault(x => x.ProcessID == process.Id);
                if (processItem != null)
                {
                    var state = DeviceActionState.Success;
                    string errorMessage = null;
                    if (string.IsNullOrEmpty(processItem.ErrorMessage) == false)
                    {
                        state = DeviceActionState.Failed;
                        errorMessage = processItem.ErrorMessage;
                    }
                    UpdateDeviceActionResult(processItem.DeviceActionResultID, state, errorMessage, process.ExitTime.ToUniversalTime(), process.ExitCode);

                    process.EnableRaisingEvents = false;
                    process.OutputDataReceived -= ProcessOutputDataReceived;
                    process.ErrorDataReceived -= ProcessErrorDataReceived;
                    process.Exited -= ProcessExited;
                    process.Dispose();
                    process = null;
                    processItems.Remove(processItem);
                    processItem.Timer.Dispose();
                }
            }
        }
    }
}
