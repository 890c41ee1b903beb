using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Security.Principal;
using System.Text.RegularExpressions;
using log4net;
using Velvenor.ZenveVik.Management.Common;
using Velvenor.ZenveVik.Management.Common.DeviceTypes;
using Velvenor.ZenveVik.Management.Common.Devices;
using Velvenor.ZenveVik.Management.Common.Jobs;
using Velvenor.ZenveVik.Management.Common.Permissions;
using Velvenor.ZenveVik.Management.Common.Users;
using Velvenor.ZenveVik.Management.DataAccess;
using Velvenor.ZenveVik.Management.Sccm;
using Device = Velvenor.ZenveVik.Management.Common.Devices.Device;
using DeviceType = Velvenor.ZenveVik.Management.Common.DeviceTypes.DeviceType;
using DeviceState = Velvenor.ZenveVik.Management.Common.Devices.DeviceState;
using DeviceVariableAssignment = Velvenor.ZenveVik.Management.Common.Devices.DeviceVariableAssignment;
using BoolDeviceVariable = Velvenor.ZenveVik.Management.Common.DeviceTypes.BoolDeviceVariable;
using StringDeviceVariable = Velvenor.ZenveVik.Management.Common.DeviceTypes.StringDeviceVariable;
using EnumDeviceVariable = Velvenor.ZenveVik.Management.Common.DeviceTypes.EnumDeviceVariable;
using EnumDataType = Velvenor.ZenveVik.Management.Common.DeviceTypes.EnumDataType;
using EnumValue = Velvenor.ZenveVik.Management.Common.DeviceTypes.EnumValue;
using DeviceVariableItem = Velvenor.ZenveVik.Management.Sccm.DeviceVariableItem;
using ResourceType = Velvenor.ZenveVik.Management.Common.ResourceType;

namespace Velvenor.ZenveVik.Management.Core
{
    /// <summary>
    /// Stores devices and device types. Each public method opens its own context. The database is
    /// changed at once; the matching configuration manager work is raised as jobs through OnNewJob
    /// after the change is saved, and CompleteJob writes the job result into the device state.
    /// </summary>
    internal class DBManager : IDBManager
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private readonly string dbConnection;
        private readonly bool refreshAllSystemCollection;
        private readonly IDeviceActionManagerInternal deviceActionManager;
        private readonly ISoftwareManagerInternal softwareManager;
        private readonly IStagingManagerInternal stagingManager;
        private readonly IWindowsUpdateManagerInternal windowsUpdateManager;
        private readonly IDeviceEnvironment deviceEnvironment;
        private readonly ISccmProxy sccmProxy;
        private readonly ISccmDeviceProvider sccmDeviceProvider;
        private readonly ILoggerInternal logger;
        private readonly IPermissionManagerInternal permissionManager;
        private readonly IPrimaryUserReader primaryUserReader;
        private readonly IDeviceTypeInfoReader deviceTypeInfoReader;
        private readonly IDeviceInfoReader deviceInfoReader;
        private readonly IDeviceEventManager deviceEventManager;
        private readonly IUserDeviceRelationWriter userDeviceRelationWriter;

        public event NewJobHandler OnNewJob;

        public DBManager(string dbConnection,
            bool refreshAllSystemCollection,
            IDeviceActionManagerInternal deviceActionManager,
            ISoftwareManagerInternal softwareManager,
            IStagingManagerInternal stagingManager,
            IWindowsUpdateManagerInternal windowsUpdateManager,
            IDeviceEnvironment deviceEnvironment,
            ISccmProxy sccmProxy,
            ISccmDeviceProvider sccmDeviceProvider,
            ILoggerInternal logger,
            IPermissionManagerInternal permissionManager,
            IPrimaryUserReader primaryUserReader,
            IDeviceTypeInfoReader deviceTypeInfoReader,
            IDeviceInfoReader deviceInfoReader,
            IDeviceEventManager deviceEventManager,
            IUserDeviceRelationWriter userDeviceRelationWriter)
        {
            if (dbConnection == null) throw new ArgumentNullException("dbConnection");
            if (deviceActionManager == null) throw new ArgumentNullException("deviceActionManager");
            if (softwareManager == null) throw new ArgumentNullException("softwareManager");
            if (stagingManager == null) throw new ArgumentNullException("stagingManager");
            if (windowsUpdateManager == null) throw new ArgumentNullException("windowsUpdateManager");
            if (deviceEnvironment == null) throw new ArgumentNullException("deviceEnvironment");
            if (sccmProxy == null) throw new ArgumentNullException("sccmProxy");
            if (sccmDeviceProvider == null) throw new ArgumentNullException("sccmDeviceProvider");
            if (logger == null) throw new ArgumentNullException("logger");
            if (permissionManager == null) throw new ArgumentNullException("permissionManager");
            if (primaryUserReader == null) throw new ArgumentNullException("primaryUserReader");
            if (deviceTypeInfoReader == null) throw new ArgumentNullException("deviceTypeInfoReader");
            if (deviceInfoReader == null) throw new ArgumentNullException("deviceInfoReader");
            if (deviceEventManager == null) throw new ArgumentNullException("deviceEventManager");
            if (userDeviceRelationWriter == null) throw new ArgumentNullException("userDeviceRelationWriter");

            this.dbConnection = dbConnection;
            this.refreshAllSystemCollection = refreshAllSystemCollection;
            this.deviceActionManager = deviceActionManager;
            this.softwareManager = softwareManager;
            this.stagingManager = stagingManager;
            this.windowsUpdateManager = windowsUpdateManager;
            this.deviceEnvironment = deviceEnvironment;
            this.sccmProxy = sccmProxy;
            this.sccmDeviceProvider = sccmDeviceProvider;
            this.logger = logger;
            this.permissionManager = permissionManager;
            this.primaryUserReader = primaryUserReader;
            this.deviceTypeInfoReader = deviceTypeInfoReader;
            this.deviceInfoReader = deviceInfoReader;
            this.deviceEventManager = deviceEventManager;
            this.userDeviceRelationWriter = userDeviceRelationWriter;
        }

        /// <summary>
        /// The command of the first device event of the device type with this trigger; null if the
        /// device type has none.
        /// </summary>
        public static string GetEventCommand(DeviceEventTrigger trigger, int deviceTypeID, ZenveVikEntities context)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            return context.DeviceEvent
                .Where(x => x.DeviceTypeID == deviceTypeID && x.TriggerType == (int)trigger)
                .OrderBy(x => x.ID)
                .Select(x => x.Command)
                .FirstOrDefault();
        }

        #region Devices

        public ListResult<DeviceInfo> ListDeviceInfos(WindowsIdentity identity, DataRequest dataRequest)
        {
            return deviceInfoReader.ListDeviceInfos(identity, dataRequest);
        }

        public Device GetDevice(int deviceID, WindowsIdentity identity)
        {
            try
            {
                Log.Debug("GetDevice");

                if (identity != null)
                {
                    var profileIDs = permissionManager.ListProfileIDs("GetDevice", identity);
                    if (!permissionManager.CheckDeviceContext(deviceID, profileIDs))
                    {
                        throw new EcmServerException("ACCESS_DENIED");
                    }
                }

                using (var context = new ZenveVikEntities(dbConnection))
                {
                    var entity = context.Device
                        .Include("DeviceVariableAssignment")
                        .Include("UserDeviceRelation.User")
                        .SingleOrDefault(x => x.ID == deviceID);
                    if (entity == null)
                    {
                        throw new EcmServerException("DEVICE_NOT_FOUND");
                    }

                    var deviceVariables = ListDeviceVariables(context, entity.DeviceTypeID);
                    var device = CreateDevice(entity, deviceVariables);
                    device.PrimaryUsers = ListPrimaryUsers(entity, identity);

                    Log.Debug("GetDevice done");
                    return device;
                }
            }
            catch (EcmServerException ex)
            {
                Log.Error("GetDevice failed", ex);
                throw;
            }
            catch (Exception ex)
            {
                Log.Error("GetDevice failed", ex);
                throw new EcmServerException("GET_DEVICE_FAILED", ex);
            }
        }

        /// <summary>
        /// A new device of the type, not stored: every variable holds its default value.
        /// </summary>
        public Device CreateDeviceTemplate(int deviceTypeID)
        {
            try
            {
                Log.Debug("CreateDeviceTemplate");

                using (var context = new ZenveVikEntities(dbConnection))
                {
                    if (!context.DeviceType.Any(x => x.ID == deviceTypeID))
                    {
                        throw new EcmServerException("DEVICE_TYPE_NOT_FOUND");
                    }

                    var device = new Device
                    {
                        ID = 0,
                        DeviceTypeID = deviceTypeID,
                        CreationTime = DateTime.UtcNow,
                        DeviceVariableAssignments = ListDeviceVariables(context, deviceTypeID)
                            .Select(x => new DeviceVariableAssignment(0, x, x.StringDefaultValue))
                            .ToList(),
                        PrimaryUsers = new List<UserInfo>()
                    };

                    Log.Debug("CreateDeviceTemplate done");
                    return device;
                }
            }
            catch (EcmServerException ex)
            {
                Log.Error("CreateDeviceTemplate failed", ex);
                throw;
            }
            catch (Exception ex)
            {
                Log.Error("CreateDeviceTemplate failed", ex);
                throw new EcmServerException("CREATE_DEVICE_TEMPLATE_FAILED", ex);
            }
        }

        public int AddDevice(Device device, bool stageDeviceAfterCreation, WindowsIdentity identity)
        {
            if (device == null) throw new ArgumentNullException("device");

            try
            {
                Log.Debug("AddDevice");

                // Primary users are handed to the job only when there are some to set.
                var primaryUsers = device.PrimaryUsers != null && device.PrimaryUsers.Any() ? device.PrimaryUsers.Select(x => x.UniqueUserName).ToList() : null;
                var deviceID = InsertDevice(device, stageDeviceAfterCreation, identity != null ? identity.Name : null, null, primaryUsers);

                Log.DebugFormat("AddDevice done, ID='{0}'", deviceID);
                return deviceID;
            }
            catch (EcmServerException ex)
            {
                Log.Error("AddDevice failed", ex);
                throw;
            }
            catch (Exception ex)
            {
                Log.Error("AddDevice failed", ex);
                throw new EcmServerException("ADD_DEVICE_FAILED", ex);
            }
        }

        public bool UpdateDevice(Device device, WindowsIdentity identity)
        {
            if (device == null) throw new ArgumentNullException("device");

            try
            {
                Log.Debug("UpdateDevice");

                var oldDevice = GetDevice(device.ID, null);
                if (DeviceUpdateComparer.Instance.Equals(oldDevice, device))
                {
                    Log.Debug("UpdateDevice done, nothing changed");
                    return false;
                }

                // The configuration manager knows the device by its name, so the name stays.
                // MacAddress and SMBiosGuid are changed through ModifyDeviceMacGuid.
                if (!string.Equals(oldDevice.Name, device.Name, StringComparison.InvariantCultureIgnoreCase)
                    || oldDevice.DeviceTypeID != device.DeviceTypeID)
                {
                    throw new EcmServerException("DEVICE_NAME_OR_TYPE_CHANGE_NOT_ALLOWED");
                }

                var userName = identity != null ? identity.Name : null;
                AbstractJob job;

                using (var context = new ZenveVikEntities(dbConnection))
                {
                    var entity = context.Device
                        .Include("DeviceType")
                        .Include("DeviceVariableAssignment")
                        .Include("DeviceState")
                        .Single(x => x.ID == device.ID);
                    var deviceVariables = ListDeviceVariables(context, entity.DeviceTypeID);

                    ValidateDevice(device, entity.DeviceType, deviceVariables);
                    WriteDeviceVariableAssignments(context, entity, device.DeviceVariableAssignments, deviceVariables);

                    // Primary users are handed to the job only when they changed.
                    var primaryUsers = device.PrimaryUsers != null ? device.PrimaryUsers.Select(x => x.UniqueUserName).ToList() : null;
                    var oldPrimaryUsers = oldDevice.PrimaryUsers.Select(x => x.UniqueUserName).ToList();
                    var handlePrimaryUsers = primaryUsers != null
                        && (primaryUsers.Except(oldPrimaryUsers, StringComparer.InvariantCultureIgnoreCase).Any() || oldPrimaryUsers.Except(primaryUsers, StringComparer.InvariantCultureIgnoreCase).Any());

                    OpenUpdateRequest(context, entity.DeviceState, false);
                    context.SaveChanges();

                    if (handlePrimaryUsers)
                    {
                        userDeviceRelationWriter.UpdateLocalPrimaryUserRelations(entity.ID, primaryUsers.Except(oldPrimaryUsers, StringComparer.InvariantCultureIgnoreCase), oldPrimaryUsers.Except(primaryUsers, StringComparer.InvariantCultureIgnoreCase));
                    }

                    var jobData = new UpdateDeviceJobData(entity.Name, CreateDeviceVariableItems(device.DeviceVariableAssignments), new List<string>(), primaryUsers, handlePrimaryUsers);
                    job = new UpdateDeviceJob(-1, entity.Name, Guid.NewGuid(), userName, DateTime.UtcNow, jobData, null, CreateResourceInfo(entity));
                }

                RaiseNewJob(job);

                Log.Debug("UpdateDevice done");
                return true;
            }
            catch (EcmServerException ex)
            {
                Log.Error("UpdateDevice failed", ex);
                throw;
            }
            catch (Exception ex)
            {
                Log.Error("UpdateDevice failed", ex);
                throw new EcmServerException("UPDATE_DEVICE_FAILED", ex);
            }
        }

        /// <summary>
        /// The device and every state kept for it are removed at once; the configuration manager
        /// object is deleted by the job only when deleteSccmObject is set.
        /// </summary>
        public bool DeleteDevice(int deviceID, bool deleteSccmObject, string userName)
        {
            try
            {
                Log.Debug("DeleteDevice");

                AbstractJob job;
                using (var context = new ZenveVikEntities(dbConnection))
                {
                    var entity = context.Device.SingleOrDefault(x => x.ID == deviceID);
                    if (entity == null)
                    {
                        throw new EcmServerException("DEVICE_NOT_FOUND");
                    }

                    var resourceInfo = CreateResourceInfo(entity);
                    RemoveDevice(context, entity);
                    context.SaveChanges();

                    var jobData = new DeleteDeviceJobData(resourceInfo.ResourceName, deleteSccmObject);
                    job = new DeleteDeviceJob(-1, resourceInfo.ResourceName, Guid.NewGuid(), userName, DateTime.UtcNow, jobData, null, resourceInfo);
                }

                RaiseNewJob(job);

                Log.Debug("DeleteDevice done");
                return true;
            }
            catch (EcmServerException ex)
            {
                Log.Error("DeleteDevice failed", ex);
                throw;
            }
            catch (Exception ex)
            {
                Log.Error("DeleteDevice failed", ex);
                throw new EcmServerException("DELETE_DEVICE_FAILED", ex);
            }
        }

        /// <summary>
        /// Stores the given device as a new one. Without CopyInventory its variables take the
        /// defaults of the device type; CopyApplications joins the template's collections; and
        /// CopyPolicies stages the new device once it exists.
        /// </summary>
        public int CopyDevice(int templateDeviceID, Device device, CopyOption copyOption, string userName)
        {
            if (device == null) throw new ArgumentNullException("device");

            try
            {
                Log.Debug("CopyDevice");

                var templateDevice = GetDevice(templateDeviceID, null);
                var copy = (Device)device.Clone();
                copy.ID = 0;
                copy.PrimaryUsers = null;

                if ((copyOption & CopyOption.CopyInventory) != CopyOption.CopyInventory)
                {
                    copy.DeviceVariableAssignments = CreateDeviceTemplate(templateDevice.DeviceTypeID).DeviceVariableAssignments;
                }

                List<string> collectionIDs = null;
                if ((copyOption & CopyOption.CopyApplications) == CopyOption.CopyApplications)
                {
                    collectionIDs = ListApplicationCollectionIDs(templateDevice);
                }

                var stage = (copyOption & CopyOption.CopyPolicies) == CopyOption.CopyPolicies;
                var deviceID = InsertDevice(copy, stage, userName, collectionIDs, null);

                Log.DebugFormat("CopyDevice done, ID='{0}'", deviceID);
                return deviceID;
            }
            catch (EcmServerException ex)
            {
                Log.Error("CopyDevice failed", ex);
                throw;
            }
            catch (Exception ex)
            {
                Log.Error("CopyDevice failed", ex);
                throw new EcmServerException("COPY_DEVICE_FAILED", ex);
            }
        }

        /// <summary>
        /// The device to replace takes the Mac address and sm bios guid of the exchange device, and
        /// the exchange device is removed. The device keeps its name, variables, collections and
        /// primary users.
        /// </summary>
        public void ReplaceDevice(int deviceIDToReplace, int deviceIDExchange, bool stageDeviceAfterReplacement, string userName)
        {
            try
            {
                Log.Debug("ReplaceDevice");

                if (deviceIDToReplace == deviceIDExchange)
                {
                    throw new EcmServerException("DEVICE_CANNOT_REPLACE_ITSELF");
                }

                var device = GetDevice(deviceIDToReplace, null);
                var collectionIDs = ListApplicationCollectionIDs(device);

                AbstractJob job;
                using (var context = new ZenveVikEntities(dbConnection))
                {
                    var entity = context.Device.Include("DeviceState").Single(x => x.ID == deviceIDToReplace);
                    var exchangeEntity = context.Device.SingleOrDefault(x => x.ID == deviceIDExchange);
                    if (exchangeEntity == null)
                    {
                        throw new EcmServerException("DEVICE_NOT_FOUND");
                    }

                    var exchangeDeviceName = exchangeEntity.Name;
                    entity.MacAddress = exchangeEntity.MacAddress;
                    entity.SMBiosGuid = exchangeEntity.SMBiosGuid;
                    RemoveDevice(context, exchangeEntity);
                    stagingManager.ResetState(entity.ID, context);
                    OpenUpdateRequest(context, entity.DeviceState, stageDeviceAfterReplacement);
                    context.SaveChanges();

                    var jobData = new ReplaceDeviceJobData(entity.Name, exchangeDeviceName, entity.MacAddress, entity.SMBiosGuid, CreateDeviceVariableItems(device.DeviceVariableAssignments), collectionIDs, device.PrimaryUsers.Select(x => x.UniqueUserName).ToList(), refreshAllSystemCollection);
                    job = new ReplaceDeviceJob(-1, entity.Name, Guid.NewGuid(), userName, DateTime.UtcNow, jobData, null, CreateResourceInfo(entity));
                }

                RaiseNewJob(job);

                Log.Debug("ReplaceDevice done");
            }
            catch (EcmServerException ex)
            {
                Log.Error("ReplaceDevice failed", ex);
                throw;
            }
            catch (Exception ex)
            {
                Log.Error("ReplaceDevice failed", ex);
                throw new EcmServerException("REPLACE_DEVICE_FAILED", ex);
            }
        }

        /// <summary>
        /// CopyInventory gives the destination the source's device type and variable values,
        /// CopyApplications the source's collections, and CopyPolicies stages the destination
        /// afterwards.
        /// </summary>
        public void ApplyDeviceConfig(int sourceDeviceID, int destDeviceID, CopyOption copyOption, string userName)
        {
            try
            {
                Log.Debug("ApplyDeviceConfig");

                var sourceDevice = GetDevice(sourceDeviceID, null);
                var destDevice = GetDevice(destDeviceID, null);

                var applyInventory = (copyOption & CopyOption.CopyInventory) == CopyOption.CopyInventory;
                var collectionIDs = (copyOption & CopyOption.CopyApplications) == CopyOption.CopyApplications
                    ? ListApplicationCollectionIDs(sourceDevice)
                    : new List<string>();
                var stage = (copyOption & CopyOption.CopyPolicies) == CopyOption.CopyPolicies;

                var assignments = applyInventory ? sourceDevice.DeviceVariableAssignments : destDevice.DeviceVariableAssignments;
                var variablesToDelete = destDevice.DeviceVariableAssignments.Select(x => x.DeviceVariable.VariableName)
                    .Except(assignments.Select(x => x.DeviceVariable.VariableName), StringComparer.InvariantCultureIgnoreCase)
                    .ToList();

                AbstractJob job;
                using (var context = new ZenveVikEntities(dbConnection))
                {
                    var entity = context.Device
                        .Include("DeviceVariableAssignment")
                        .Include("DeviceState")
                        .Single(x => x.ID == destDeviceID);

                    if (applyInventory)
                    {
                        entity.DeviceTypeID = sourceDevice.DeviceTypeID;
                        WriteDeviceVariableAssignments(context, entity, assignments, ListDeviceVariables(context, sourceDevice.DeviceTypeID));
                    }

                    OpenUpdateRequest(context, entity.DeviceState, stage);
                    context.SaveChanges();

                    var jobData = new ApplyConfigDeviceJobData(entity.Name, CreateDeviceVariableItems(assignments), variablesToDelete, collectionIDs, null);
                    job = new ApplyConfigDeviceJob(-1, entity.Name, Guid.NewGuid(), userName, DateTime.UtcNow, jobData, null, CreateResourceInfo(entity));
                }

                RaiseNewJob(job);

                Log.Debug("ApplyDeviceConfig done");
            }
            catch (EcmServerException ex)
            {
                Log.Error("ApplyDeviceConfig failed", ex);
                throw;
            }
            catch (Exception ex)
            {
                Log.Error("ApplyDeviceConfig failed", ex);
                throw new EcmServerException("APPLY_DEVICE_CONFIG_FAILED", ex);
            }
        }

        public void ModifyDeviceMacGuid(Device device, bool stageAfterModification, string userName)
        {
            if (device == null) throw new ArgumentNullException("device");

            try
            {
                Log.Debug("ModifyDeviceMacGuid");

                var storedDevice = GetDevice(device.ID, null);
                var collectionIDs = ListApplicationCollectionIDs(storedDevice);

                AbstractJob job;
                using (var context = new ZenveVikEntities(dbConnection))
                {
                    var entity = context.Device.Include("DeviceState").Single(x => x.ID == device.ID);
                    CheckDeviceIdentifiers(context, entity.ID, device.MacAddress, device.SMBiosGuid);

                    entity.MacAddress = device.MacAddress;
                    entity.SMBiosGuid = device.SMBiosGuid;
                    stagingManager.ResetState(entity.ID, context);
                    OpenUpdateRequest(context, entity.DeviceState, stageAfterModification);
                    context.SaveChanges();

                    var jobData = new ModifyMacGuidDeviceJobData(entity.Name, entity.MacAddress, entity.SMBiosGuid, CreateDeviceVariableItems(storedDevice.DeviceVariableAssignments), collectionIDs, storedDevice.PrimaryUsers.Select(x => x.UniqueUserName).ToList(), refreshAllSystemCollection);
                    job = new ModifyMacGuidDeviceJob(-1, entity.Name, Guid.NewGuid(), userName, DateTime.UtcNow, jobData, null, CreateResourceInfo(entity));
                }

                RaiseNewJob(job);

                Log.Debug("ModifyDeviceMacGuid done");
            }
            catch (EcmServerException ex)
            {
                Log.Error("ModifyDeviceMacGuid failed", ex);
                throw;
            }
            catch (Exception ex)
            {
                Log.Error("ModifyDeviceMacGuid failed", ex);
                throw new EcmServerException("MODIFY_DEVICE_MAC_GUID_FAILED", ex);
            }
        }

        /// <summary>
        /// Writes every device again as it is stored here: the job adds the object, or takes over
        /// an existing one, with the stored variables and primary users.
        /// </summary>
        public void SynchronizeDevices(IEnumerable<int> deviceIDs, string userName)
        {
            if (deviceIDs == null) throw new ArgumentNullException("deviceIDs");

            try
            {
                Log.Debug("SynchronizeDevices");

                var jobs = new List<AbstractJob>();
                foreach (var deviceID in deviceIDs.Distinct())
                {
                    var device = GetDevice(deviceID, null);
                    using (var context = new ZenveVikEntities(dbConnection))
                    {
                        var entity = context.Device.Include("DeviceState").Single(x => x.ID == deviceID);
                        OpenUpdateRequest(context, entity.DeviceState, false);
                        context.SaveChanges();

                        var jobData = new AddDeviceJobData(entity.Name, entity.MacAddress, entity.SMBiosGuid, CreateDeviceVariableItems(device.DeviceVariableAssignments), null, false, device.PrimaryUsers.Select(x => x.UniqueUserName).ToList(), true, refreshAllSystemCollection);
                        jobs.Add(new AddDeviceJob(-1, entity.Name, Guid.NewGuid(), userName, DateTime.UtcNow, jobData, null, CreateResourceInfo(entity)));
                    }
                }

                RaiseNewJob(jobs.ToArray());

                Log.DebugFormat("SynchronizeDevices done, Count='{0}'", jobs.Count);
            }
            catch (EcmServerException ex)
            {
                Log.Error("SynchronizeDevices failed", ex);
                throw;
            }
            catch (Exception ex)
            {
                Log.Error("SynchronizeDevices failed", ex);
                throw new EcmServerException("SYNCHRONIZE_DEVICE_FAILED", ex);
            }
        }

        public int GetDeviceCount()
        {
            using (var context = new ZenveVikEntities(dbConnection))
            {
                return context.Device.Count();
            }
        }

        public DeviceStateInfo GetDeviceState(int deviceID)
        {
            try
            {
                Log.Debug("GetDeviceState");

                using (var context = new ZenveVikEntities(dbConnection))
                {
                    var entity = context.DeviceState.SingleOrDefault(x => x.ID == deviceID);
                    if (entity == null)
                    {
                        throw new EcmServerException("DEVICE_NOT_FOUND");
                    }

                    var result = new DeviceStateInfo
                    {
                        ID = entity.ID,
                        LastState = (DeviceState)entity.LastState,
                        State = (DeviceState)entity.State,
                        ErrorType = entity.ErrorType.HasValue ? (DeviceStateMessageType)entity.ErrorType.Value : (DeviceStateMessageType)(-1),
                        ErrorArgument = entity.ErrorArgument
                    };

                    Log.Debug("GetDeviceState done");
                    return result;
                }
            }
            catch (EcmServerException ex)
            {
                Log.Error("GetDeviceState failed", ex);
                throw;
            }
            catch (Exception ex)
            {
                Log.Error("GetDeviceState failed", ex);
                throw new EcmServerException("GET_DEVICE_STATE_FAILED", ex);
            }
        }

        /// <summary>
        /// States of devices with open update requests are left alone: their jobs decide them.
        /// </summary>
        public int UpdateDeviceStates(ICollection<DeviceStateInfo> deviceStates)
        {
            if (deviceStates == null) throw new ArgumentNullException("deviceStates");

            try
            {
                Log.Debug("UpdateDeviceStates");

                using (var context = new ZenveVikEntities(dbConnection))
                {
                    var ids = deviceStates.Select(x => x.ID).ToList();
                    var entities = context.DeviceState.Where(x => ids.Contains(x.ID)).ToList();
                    var now = DateTime.UtcNow;

                    foreach (var entity in entities.Where(x => x.NumOpenUpdateRequests == 0))
                    {
                        var deviceState = deviceStates.First(x => x.ID == entity.ID);
                        entity.LastState = (int)deviceState.LastState;
                        entity.State = (int)deviceState.State;
                        entity.ErrorType = (int)deviceState.ErrorType;
                        entity.ErrorArgument = deviceState.ErrorArgument;
                        entity.RefreshTime = now;
                    }

                    var count = context.SaveChanges();
                    Log.DebugFormat("UpdateDeviceStates done, Count='{0}'", count);
                    return count;
                }
            }
            catch (Exception ex)
            {
                Log.Error("UpdateDeviceStates failed", ex);
                throw new EcmServerException("UPDATE_DEVICE_STATES_FAILED", ex);
            }
        }

        public ICollection<StatusMessage> ListStatusViewerMessages(int deviceID, CultureInfo cultureInfo)
        {
            try
            {
                Log.Debug("ListStatusViewerMessages");

                string deviceName;
                using (var context = new ZenveVikEntities(dbConnection))
                {
                    deviceName = context.Device.Where(x => x.ID == deviceID).Select(x => x.Name).SingleOrDefault();
                }
                if (deviceName == null)
                {
                    throw new EcmServerException("DEVICE_NOT_FOUND");
                }

                var result = sccmProxy.ListStatusViewerMessages(deviceName, cultureInfo).Select(x => new StatusMessage
                {
                    RecordID = x.RecordID,
                    Component = x.Component,
                    MessageID = x.MessageID,
                    Description = x.Description,
                    MessageType = (StatusMessageType)x.MessageType,
                    Severity = (StatusMessageSeverity)x.Severity,
                    SiteCode = x.SiteCode,
                    DeviceName = x.DeviceName,
                    DateTime = x.DateTime
                }).ToList();

                Log.DebugFormat("ListStatusViewerMessages done, Count='{0}'", result.Count);
                return result;
            }
            catch (EcmServerException ex)
            {
                Log.Error("ListStatusViewerMessages failed", ex);
                throw;
            }
            catch (Exception ex)
            {
                Log.Error("ListStatusViewerMessages failed", ex);
                throw new EcmServerException("LIST_STATUS_VIEWER_MESSAGES_FAILED", ex);
            }
        }

        public ICollection<AvailableDevice> ListAvailableDevices(WindowsIdentity identity)
        {
            try
            {
                Log.Debug("ListAvailableDevices");

                var names = ListDeviceNames();
                var sccmDevices = sccmDeviceProvider.ListSccmDevices().Where(x => !names.Contains(x.Name)).ToList();
                var primaryUsers = primaryUserReader.ListSccmPrimaryUsers(identity);

                var result = sccmDevices.Select(x => CreateAvailableDevice(x, primaryUsers.ContainsKey(x.ResourceID) ? primaryUsers[x.ResourceID] : new List<UserInfo>())).ToList();

                Log.DebugFormat("ListAvailableDevices done, Count='{0}'", result.Count);
                return result;
            }
            catch (Exception ex)
            {
                Log.Error("ListAvailableDevices failed", ex);
                throw new EcmServerException("LIST_AVAILABLE_DEVICES_FAILED", ex);
            }
        }

        public ICollection<AvailableDeviceInfo> ListAvailableDeviceInfos()
        {
            try
            {
                Log.Debug("ListAvailableDeviceInfos");

                var names = ListDeviceNames();
                var result = sccmDeviceProvider.ListSccmDeviceInfos()
                    .Where(x => !names.Contains(x.Name))
                    .Select(x => new AvailableDeviceInfo
                    {
                        ResourceID = x.ResourceID,
                        Name = x.Name,
                        MacAddresses = x.MacAddresses,
                        SMBiosGuid = x.SMBiosGuid
                    }).ToList();

                Log.DebugFormat("ListAvailableDeviceInfos done, Count='{0}'", result.Count);
                return result;
            }
            catch (Exception ex)
            {
                Log.Error("ListAvailableDeviceInfos failed", ex);
                throw new EcmServerException("LIST_AVAILABLE_DEVICES_FAILED", ex);
            }
        }

        public AvailableDevice GetAvailableDevice(int resourceID, WindowsIdentity identity)
        {
            try
            {
                Log.Debug("GetAvailableDevice");

                var sccmDevice = sccmDeviceProvider.GetSccmDevice(resourceID);
                if (sccmDevice == null)
                {
                    throw new EcmServerException("AVAILABLE_DEVICE_NOT_FOUND");
                }

                var result = CreateAvailableDevice(sccmDevice, primaryUserReader.ListSccmPrimaryUsers(sccmDevice.Name, identity));

                Log.Debug("GetAvailableDevice done");
                return result;
            }
            catch (EcmServerException ex)
            {
                Log.Error("GetAvailableDevice failed", ex);
                throw;
            }
            catch (Exception ex)
            {
                Log.Error("GetAvailableDevice failed", ex);
                throw new EcmServerException("GET_AVAILABLE_DEVICE_FAILED", ex);
            }
        }

        public ICollection<DeviceGroupComplianceValue> ListDeviceGroupComplianceValues(Device device, IEnumerable<ProfileConditionValue> profileConditionValues)
        {
            if (device == null) throw new ArgumentNullException("device");

            string deviceTypeName;
            using (var context = new ZenveVikEntities(dbConnection))
            {
                deviceTypeName = context.DeviceType.Where(x => x.ID == device.DeviceTypeID).Select(x => x.Name).SingleOrDefault();
            }
            if (deviceTypeName == null)
            {
                throw new EcmServerException("DEVICE_TYPE_NOT_FOUND");
            }

            return DeviceGroupComplianceValidator.Validate(device, profileConditionValues, deviceTypeName);
        }

        public ICollection<DeviceGroupComplianceValue> ListDeviceGroupComplianceValues(DeviceType deviceType, IEnumerable<ProfileConditionValue> profileConditionValues)
        {
            if (deviceType == null) throw new ArgumentNullException("deviceType");

            return DeviceGroupComplianceValidator.Validate(deviceType, profileConditionValues);
        }

        public string ExpandDeviceEnvironmentVariables(string value, int deviceID, bool expandSystemEnvironmentVariables, string userName)
        {
            using (var context = new ZenveVikEntities(dbConnection))
            {
                var variables = deviceEnvironment.CreateEnvironmentVariables(context, deviceID);
                variables.AddUserName(userName);
                return deviceEnvironment.Expand(variables.Variables, value, expandSystemEnvironmentVariables);
            }
        }

        /// <summary>
        /// Takes the result of a device job into the device state: the open request is closed, a
        /// failure puts the device into DeviceError, and a device waiting for staging is staged.
        /// </summary>
        public void CompleteJob(JobResult jobResult, AbstractJob job)
        {
            if (job == null) throw new ArgumentNullException("job");
            if (jobResult == null) throw new ArgumentNullException("jobResult");

            switch (job.JobType)
            {
                case JobType.AddDevice:
                case JobType.UpdateDevice:
                case JobType.ModifyMacGuidDevice:
                case JobType.ReplaceDevice:
                case JobType.ApplyConfigDevice:
                    break;
                default:
                    return;
            }

            try
            {
                Log.Debug("CompleteJob");

                var stage = false;
                using (var context = new ZenveVikEntities(dbConnection))
                {
                    var deviceState = context.DeviceState.SingleOrDefault(x => x.ID == job.AllocatedResource.ResourceID);
                    if (deviceState == null)
                    {
                        Log.DebugFormat("CompleteJob done, device '{0}' no longer exists", job.AllocatedResource.ResourceID);
                        return;
                    }

                    context.Database.ExecuteSqlCommand("UPDATE DeviceState SET NumOpenUpdateRequests = NumOpenUpdateRequests - 1 WHERE ID = {0} AND NumOpenUpdateRequests > 0", deviceState.ID);
                    context.Entry(deviceState).Reload();
                    if (!jobResult.Success)
                    {
                        deviceState.NumUpdateRequestsFailed++;
                        deviceState.LastState = deviceState.State;
                        deviceState.State = (int)DeviceState.DeviceError;
                        deviceState.ErrorType = null;
                        deviceState.ErrorArgument = jobResult.Message;
                        deviceState.StageDeviceAfterCreation = false;
                    }
                    else
                    {
                        if (deviceState.StageDeviceAfterCreation)
                        {
                            stage = true;
                            deviceState.StageDeviceAfterCreation = false;
                        }

                        // A device error is cleared once its requests are done; the state monitor
                        // then checks the device again.
                        if (deviceState.NumOpenUpdateRequests == 0 && deviceState.State == (int)DeviceState.DeviceError)
                        {
                            deviceState.LastState = deviceState.State;
                            deviceState.State = (int)DeviceState.Unknown;
                            deviceState.ErrorType = null;
                            deviceState.ErrorArgument = null;
                        }
                    }
                    deviceState.RefreshTime = DateTime.UtcNow;
                    context.SaveChanges();
                }

                if (stage)
                {
                    stagingManager.StageDevices(new[] { job.AllocatedResource.ResourceID }, false, false, job.UserName);
                }

                Log.Debug("CompleteJob done");
            }
            catch (Exception ex)
            {
                Log.Error("CompleteJob failed", ex);
            }
        }

        #endregion

        #region Device types

        public ICollection<DeviceTypeInfo> ListDeviceTypeInfos(WindowsIdentity identity)
        {
            return deviceTypeInfoReader.ListDeviceTypeInfos(identity);
        }

        public DeviceType GetDeviceType(int deviceTypeID)
        {
            try
            {
                Log.Debug("GetDeviceType");

                using (var context = new ZenveVikEntities(dbConnection))
                {
                    var entity = context.DeviceType.SingleOrDefault(x => x.ID == deviceTypeID);
                    if (entity == null)
                    {
                        throw new EcmServerException("DEVICE_TYPE_NOT_FOUND");
                    }

                    var deviceType = new DeviceType
                    {
                        ID = entity.ID,
                        Name = entity.Name,
                        CollectionID = entity.CollectionID,
                        DeviceNameValidationPattern = entity.DeviceNameValidationPattern,
                        DeviceVariables = ListDeviceVariables(context, entity.ID),
                        DeviceActions = deviceActionManager.ListDeviceActions(context, entity.ID).ToList(),
                        DeviceEvents = deviceEventManager.ListDeviceEvents(entity.ID, context)
                    };

                    Log.Debug("GetDeviceType done");
                    return deviceType;
                }
            }
            catch (EcmServerException ex)
            {
                Log.Error("GetDeviceType failed", ex);
                throw;
            }
            catch (Exception ex)
            {
                Log.Error("GetDeviceType failed", ex);
                throw new EcmServerException("GET_DEVICE_TYPE_FAILED", ex);
            }
        }

        /// <summary>
        /// A new device type, not stored, holding the built-in device actions.
        /// </summary>
        public DeviceType CreateDeviceTypeTemplate()
        {
            return new DeviceType
            {
                DeviceActions = deviceActionManager.CreateInitialDeviceActions().ToList()
            };
        }

        public int AddDeviceType(DeviceType deviceType)
        {
            if (deviceType == null) throw new ArgumentNullException("deviceType");

            try
            {
                Log.Debug("AddDeviceType");

                ValidateObject(deviceType, "DEVICE_TYPE_NOT_VALID");

                using (var context = new ZenveVikEntities(dbConnection))
                using (var transaction = context.Database.BeginTransaction())
                {
                    if (context.DeviceType.Any(x => x.Name.ToUpper() == deviceType.Name.ToUpper()))
                    {
                        throw new EcmServerException("DEVICE_TYPE_NAME_ALREADY_EXISTS");
                    }

                    var entity = new DataAccess.DeviceType
                    {
                        Name = deviceType.Name,
                        CollectionID = deviceType.CollectionID,
                        DeviceNameValidationPattern = deviceType.DeviceNameValidationPattern,
                        CreationTime = DateTime.UtcNow
                    };
                    context.DeviceType.Add(entity);

                    var enumDataTypes = new Dictionary<string, DataAccess.EnumDataType>(StringComparer.InvariantCultureIgnoreCase);
                    foreach (var deviceVariable in deviceType.DeviceVariables)
                    {
                        var variableEntity = new DataAccess.DeviceVariable { DeviceType = entity };
                        WriteDeviceVariable(context, variableEntity, deviceVariable, entity, enumDataTypes);
                        context.DeviceVariable.Add(variableEntity);
                    }
                    context.SaveChanges();

                    foreach (var deviceAction in deviceType.DeviceActions)
                    {
                        deviceAction.DeviceTypeID = entity.ID;
                        deviceActionManager.Add(context, deviceAction);
                    }
                    foreach (var deviceEvent in deviceType.DeviceEvents)
                    {
                        deviceEvent.DeviceTypeID = entity.ID;
                    }
                    deviceEventManager.Update(deviceType.DeviceEvents, new List<Common.DeviceTypes.DeviceEvent>(), context);
                    context.SaveChanges();
                    transaction.Commit();

                    Log.DebugFormat("AddDeviceType done, ID='{0}'", entity.ID);
                    return entity.ID;
                }
            }
            catch (EcmServerException ex)
            {
                Log.Error("AddDeviceType failed", ex);
                throw;
            }
            catch (Exception ex)
            {
                Log.Error("AddDeviceType failed", ex);
                throw new EcmServerException("ADD_DEVICE_TYPE_FAILED", ex);
            }
        }

        /// <summary>
        /// Variables are matched by ID: new ones (ID of zero or less) are added and given their
        /// default value on every device of the type, missing ones are deleted with their values,
        /// and the rest are changed. The devices whose variables were added or deleted get an
        /// update job.
        /// </summary>
        public bool UpdateDeviceType(DeviceType deviceType, string userName)
        {
            if (deviceType == null) throw new ArgumentNullException("deviceType");

            try
            {
                Log.Debug("UpdateDeviceType");

                ValidateObject(deviceType, "DEVICE_TYPE_NOT_VALID");
                var oldDeviceType = GetDeviceType(deviceType.ID);
                if (oldDeviceType.Equals(deviceType))
                {
                    Log.Debug("UpdateDeviceType done, nothing changed");
                    return false;
                }

                var jobs = new List<AbstractJob>();
                using (var context = new ZenveVikEntities(dbConnection))
                using (var transaction = context.Database.BeginTransaction())
                {
                    if (context.DeviceType.Any(x => x.ID != deviceType.ID && x.Name.ToUpper() == deviceType.Name.ToUpper()))
                    {
                        throw new EcmServerException("DEVICE_TYPE_NAME_ALREADY_EXISTS");
                    }

                    var entity = context.DeviceType
                        .Include("DeviceVariable.BoolDeviceVariable")
                        .Include("DeviceVariable.StringDeviceVariable")
                        .Include("DeviceVariable.EnumDeviceVariable")
                        .Include("EnumDataType.EnumValue")
                        .Single(x => x.ID == deviceType.ID);
                    entity.Name = deviceType.Name;
                    entity.CollectionID = deviceType.CollectionID;
                    entity.DeviceNameValidationPattern = deviceType.DeviceNameValidationPattern;

                    var enumDataTypes = entity.EnumDataType.ToDictionary(x => x.Name, StringComparer.InvariantCultureIgnoreCase);
                    var newVariables = deviceType.DeviceVariables.Where(x => x.ID <= 0).ToList();
                    var deletedVariables = entity.DeviceVariable.Where(x => !deviceType.DeviceVariables.Any(y => y.ID == x.ID)).ToList();

                    foreach (var variableEntity in entity.DeviceVariable.ToList())
                    {
                        var deviceVariable = deviceType.DeviceVariables.SingleOrDefault(x => x.ID == variableEntity.ID);
                        if (deviceVariable != null)
                        {
                            WriteDeviceVariable(context, variableEntity, deviceVariable, entity, enumDataTypes);
                        }
                    }

                    var deviceEntities = context.Device.Where(x => x.DeviceTypeID == entity.ID).ToList();
                    var addedVariableEntities = new List<DataAccess.DeviceVariable>();
                    foreach (var deviceVariable in newVariables)
                    {
                        var variableEntity = new DataAccess.DeviceVariable { DeviceType = entity };
                        WriteDeviceVariable(context, variableEntity, deviceVariable, entity, enumDataTypes);
                        context.DeviceVariable.Add(variableEntity);
                        addedVariableEntities.Add(variableEntity);
                        foreach (var deviceEntity in deviceEntities)
                        {
                            context.DeviceVariableAssignment.Add(new DataAccess.DeviceVariableAssignment { Device = deviceEntity, DeviceVariable = variableEntity, Value = deviceVariable.StringDefaultValue });
                        }
                    }

                    foreach (var variableEntity in deletedVariables)
                    {
                        RemoveDeviceVariable(context, variableEntity);
                    }

                    // Enum data types no variable refers to any more are removed with their values.
                    context.SaveChanges();
                    foreach (var enumDataType in context.EnumDataType.Include("EnumValue").Where(x => x.DeviceTypeID == entity.ID && !x.EnumDeviceVariable.Any()).ToList())
                    {
                        context.EnumValue.RemoveRange(enumDataType.EnumValue.ToList());
                        context.EnumDataType.Remove(enumDataType);
                    }

                    foreach (var deviceAction in deviceType.DeviceActions)
                    {
                        deviceAction.DeviceTypeID = entity.ID;
                    }
                    deviceActionManager.Update(context, deviceType.DeviceActions, oldDeviceType.DeviceActions);
                    foreach (var deviceEvent in deviceType.DeviceEvents)
                    {
                        deviceEvent.DeviceTypeID = entity.ID;
                    }
                    deviceEventManager.Update(deviceType.DeviceEvents, oldDeviceType.DeviceEvents, context);

                    if (newVariables.Any() || deletedVariables.Any())
                    {
                        var deletedNames = deletedVariables.Select(x => x.VariableName).ToList();
                        foreach (var deviceEntity in deviceEntities)
                        {
                            var deviceState = context.DeviceState.Single(x => x.ID == deviceEntity.ID);
                            OpenUpdateRequest(context, deviceState, false);
                            var items = context.DeviceVariableAssignment.Where(x => x.DeviceID == deviceEntity.ID)
                                .Select(x => new { x.DeviceVariable.VariableName, x.Value }).ToList()
                                .Union(addedVariableEntities.Select(x => new { x.VariableName, Value = deviceType.DeviceVariables.First(y => y.VariableName == x.VariableName).StringDefaultValue }))
                                .Select(x => new DeviceVariableItem { Name = x.VariableName, Value = x.Value })
                                .ToList();
                            var jobData = new UpdateDeviceJobData(deviceEntity.Name, items, deletedNames, null, false);
                            jobs.Add(new UpdateDeviceJob(-1, deviceEntity.Name, Guid.NewGuid(), userName, DateTime.UtcNow, jobData, null, CreateResourceInfo(deviceEntity)));
                        }
                    }

                    context.SaveChanges();
                    transaction.Commit();
                }

                RaiseNewJob(jobs.ToArray());

                Log.Debug("UpdateDeviceType done");
                return true;
            }
            catch (EcmServerException ex)
            {
                Log.Error("UpdateDeviceType failed", ex);
                throw;
            }
            catch (Exception ex)
            {
                Log.Error("UpdateDeviceType failed", ex);
                throw new EcmServerException("UPDATE_DEVICE_TYPE_FAILED", ex);
            }
        }

        /// <summary>
        /// A device type that still has devices is not deleted.
        /// </summary>
        public bool DeleteDeviceType(int deviceTypeID)
        {
            try
            {
                Log.Debug("DeleteDeviceType");

                using (var context = new ZenveVikEntities(dbConnection))
                {
                    var entity = context.DeviceType
                        .Include("DeviceVariable.BoolDeviceVariable")
                        .Include("DeviceVariable.StringDeviceVariable")
                        .Include("DeviceVariable.EnumDeviceVariable")
                        .Include("EnumDataType.EnumValue")
                        .SingleOrDefault(x => x.ID == deviceTypeID);
                    if (entity == null)
                    {
                        throw new EcmServerException("DEVICE_TYPE_NOT_FOUND");
                    }
                    if (context.Device.Any(x => x.DeviceTypeID == deviceTypeID))
                    {
                        throw new EcmServerException("EXISTING_DEVICES_WITH_DEVICE_TYPE");
                    }

                    deviceActionManager.DeleteByDeviceType(context, deviceTypeID);
                    deviceEventManager.DeleteByDeviceType(deviceTypeID, context);
                    foreach (var variableEntity in entity.DeviceVariable.ToList())
                    {
                        RemoveDeviceVariable(context, variableEntity);
                    }
                    foreach (var enumDataType in entity.EnumDataType.ToList())
                    {
                        context.EnumValue.RemoveRange(enumDataType.EnumValue.ToList());
                        context.EnumDataType.Remove(enumDataType);
                    }
                    context.DeviceType.Remove(entity);
                    context.SaveChanges();
                }

                Log.Debug("DeleteDeviceType done");
                return true;
            }
            catch (EcmServerException ex)
            {
                Log.Error("DeleteDeviceType failed", ex);
                throw;
            }
            catch (Exception ex)
            {
                Log.Error("DeleteDeviceType failed", ex);
                throw new EcmServerException("DELETE_DEVICE_TYPE_FAILED", ex);
            }
        }

        public int GetDeviceTypeCount()
        {
            using (var context = new ZenveVikEntities(dbConnection))
            {
                return context.DeviceType.Count();
            }
        }

        #endregion

        #region Private methods

        private void RaiseNewJob(params AbstractJob[] jobs)
        {
            if (OnNewJob != null && jobs.Length > 0)
            {
                OnNewJob(jobs);
            }
        }

        private static void ValidateObject(object item, string errorCode)
        {
            var errors = item.Validate().ToList();
            if (errors.Any())
            {
                throw new EcmServerException(errorCode, string.Join("; ", errors.Select(x => x.ErrorMessage)));
            }
        }

        /// <summary>
        /// Stores a new device with its states, then raises the job that creates it in the
        /// configuration manager. Returns the new ID.
        /// </summary>
        private int InsertDevice(Device device, bool stageDeviceAfterCreation, string userName, IEnumerable<string> collectionIDs, ICollection<string> primaryUsers)
        {
            AbstractJob job;
            int deviceID;
            using (var context = new ZenveVikEntities(dbConnection))
            using (var transaction = context.Database.BeginTransaction())
            {
                var deviceTypeEntity = context.DeviceType.SingleOrDefault(x => x.ID == device.DeviceTypeID);
                if (deviceTypeEntity == null)
                {
                    throw new EcmServerException("DEVICE_TYPE_NOT_FOUND");
                }
                var deviceVariables = ListDeviceVariables(context, deviceTypeEntity.ID);

                ValidateDevice(device, deviceTypeEntity, deviceVariables);
                if (context.Device.Any(x => x.Name.ToUpper() == device.Name.ToUpper()))
                {
                    throw new EcmServerException("DEVICE_NAME_ALREADY_EXISTS");
                }
                CheckDeviceIdentifiers(context, 0, device.MacAddress, device.SMBiosGuid);

                var now = DateTime.UtcNow;
                var entity = new DataAccess.Device
                {
                    Name = device.Name,
                    MacAddress = device.MacAddress,
                    SMBiosGuid = device.SMBiosGuid,
                    CreationTime = now,
                    DeviceTypeID = deviceTypeEntity.ID
                };
                context.Device.Add(entity);
                WriteDeviceVariableAssignments(context, entity, device.DeviceVariableAssignments, deviceVariables);
                context.SaveChanges();

                deviceID = entity.ID;
                context.DeviceState.Add(new DataAccess.DeviceState
                {
                    ID = deviceID,
                    LastState = (int)DeviceState.Unknown,
                    State = (int)DeviceState.Unknown,
                    NumOpenUpdateRequests = 1,
                    NumUpdateRequestsFailed = 0,
                    StageDeviceAfterCreation = stageDeviceAfterCreation,
                    ErrorType = null,
                    ErrorArgument = null,
                    RefreshTime = now
                });
                stagingManager.AddStateForNewDevice(deviceID, context);
                windowsUpdateManager.AddStateForNewDevice(deviceID, context);
                context.SaveChanges();
                transaction.Commit();

                var jobData = new AddDeviceJobData(entity.Name, entity.MacAddress, entity.SMBiosGuid, CreateDeviceVariableItems(device.DeviceVariableAssignments), collectionIDs, collectionIDs != null, primaryUsers, primaryUsers != null, refreshAllSystemCollection);
                job = new AddDeviceJob(-1, entity.Name, Guid.NewGuid(), userName, now, jobData, null, CreateResourceInfo(entity));
            }

            if (primaryUsers != null)
            {
                userDeviceRelationWriter.UpdateLocalPrimaryUserRelations(deviceID, primaryUsers, new List<string>());
            }

            RaiseNewJob(job);
            return deviceID;
        }

        /// <summary>
        /// The device's own rules, the name pattern of its device type, and a value for every
        /// required variable that passes the variable's check.
        /// </summary>
        private static void ValidateDevice(Device device, DataAccess.DeviceType deviceTypeEntity, IEnumerable<AbstractDeviceVariable> deviceVariables)
        {
            ValidateObject(device, "DEVICE_NOT_VALID");

            if (!string.IsNullOrEmpty(deviceTypeEntity.DeviceNameValidationPattern)
                && !Regex.IsMatch(device.Name, deviceTypeEntity.DeviceNameValidationPattern))
            {
                throw new EcmServerException("DEVICE_NOT_VALID", string.Format("'{0}' does not match '{1}'", device.Name, deviceTypeEntity.DeviceNameValidationPattern));
            }

            var assignments = device.DeviceVariableAssignments ?? new List<DeviceVariableAssignment>();
            foreach (var deviceVariable in deviceVariables)
            {
                var assignment = assignments.FirstOrDefault(x => x.DeviceVariable != null && x.DeviceVariable.ID == deviceVariable.ID);
                var value = assignment != null ? assignment.Value : null;
                string valueFormed;
                if (string.IsNullOrEmpty(value))
                {
                    if (deviceVariable.Required)
                    {
                        throw new EcmServerException("DEVICE_NOT_VALID", deviceVariable.VariableName);
                    }
                }
                else if (!deviceVariable.ValidateStringValue(value, out valueFormed))
                {
                    throw new EcmServerException("DEVICE_NOT_VALID", string.Format("{0}='{1}'", deviceVariable.VariableName, value));
                }
            }
        }

        /// <summary>
        /// Another device must not have the same Mac address or sm bios guid.
        /// </summary>
        private static void CheckDeviceIdentifiers(ZenveVikEntities context, int deviceID, string macAddress, Guid? smBiosGuid)
        {
            if (!string.IsNullOrEmpty(macAddress) && context.Device.Any(x => x.ID != deviceID && x.MacAddress.ToUpper() == macAddress.ToUpper()))
            {
                throw new EcmServerException("DEVICE_MACADDRESS_ALREADY_EXISTS");
            }
            if (smBiosGuid.HasValue && context.Device.Any(x => x.ID != deviceID && x.SMBiosGuid == smBiosGuid))
            {
                throw new EcmServerException("DEVICE_SMBIOSGUID_ALREADY_EXISTS");
            }
        }

        /// <summary>
        /// One stored value per variable of the device type: a missing value is stored as the
        /// variable's default.
        /// </summary>
        private static void WriteDeviceVariableAssignments(ZenveVikEntities context, DataAccess.Device entity, IEnumerable<DeviceVariableAssignment> assignments, IEnumerable<AbstractDeviceVariable> deviceVariables)
        {
            assignments = assignments ?? new List<DeviceVariableAssignment>();
            foreach (var old in entity.DeviceVariableAssignment.Where(x => !deviceVariables.Any(y => y.ID == x.DeviceVariableID)).ToList())
            {
                context.DeviceVariableAssignment.Remove(old);
            }

            foreach (var deviceVariable in deviceVariables)
            {
                var assignment = assignments.FirstOrDefault(x => x.DeviceVariable != null
                    && (x.DeviceVariable.ID == deviceVariable.ID || string.Equals(x.DeviceVariable.VariableName, deviceVariable.VariableName, StringComparison.InvariantCultureIgnoreCase)));
                var value = assignment != null ? assignment.Value : deviceVariable.StringDefaultValue;
                string valueFormed;
                if (!string.IsNullOrEmpty(value) && deviceVariable.ValidateStringValue(value, out valueFormed))
                {
                    value = valueFormed;
                }

                var assignmentEntity = entity.DeviceVariableAssignment.FirstOrDefault(x => x.DeviceVariableID == deviceVariable.ID);
                if (assignmentEntity == null)
                {
                    entity.DeviceVariableAssignment.Add(new DataAccess.DeviceVariableAssignment { Device = entity, DeviceVariableID = deviceVariable.ID, Value = value });
                }
                else
                {
                    assignmentEntity.Value = value;
                }
            }
        }

        private static void OpenUpdateRequest(ZenveVikEntities context, DataAccess.DeviceState deviceState, bool stageAfterUpdate)
        {
            // Counted by the database itself, so that a request closed meanwhile by a finished job is not lost.
            context.Database.ExecuteSqlCommand("UPDATE DeviceState SET NumOpenUpdateRequests = NumOpenUpdateRequests + 1 WHERE ID = {0}", deviceState.ID);
            deviceState.StageDeviceAfterCreation |= stageAfterUpdate;
        }

        private void RemoveDevice(ZenveVikEntities context, DataAccess.Device entity)
        {
            context.DeviceVariableAssignment.RemoveRange(context.DeviceVariableAssignment.Where(x => x.DeviceID == entity.ID).ToList());
            context.UserDeviceRelation.RemoveRange(context.UserDeviceRelation.Where(x => x.DeviceID == entity.ID).ToList());
            var deviceState = context.DeviceState.SingleOrDefault(x => x.ID == entity.ID);
            if (deviceState != null)
            {
                context.DeviceState.Remove(deviceState);
            }
            deviceActionManager.DeleteByDevice(context, entity.ID);
            stagingManager.DeleteState(entity.ID, context);
            windowsUpdateManager.DeleteState(entity.ID, context);
            softwareManager.DeleteState(entity.ID, context);
            context.Device.Remove(entity);
        }

        private static void RemoveDeviceVariable(ZenveVikEntities context, DataAccess.DeviceVariable variableEntity)
        {
            context.DeviceVariableAssignment.RemoveRange(context.DeviceVariableAssignment.Where(x => x.DeviceVariableID == variableEntity.ID).ToList());
            if (variableEntity.BoolDeviceVariable != null)
            {
                context.BoolDeviceVariable.Remove(variableEntity.BoolDeviceVariable);
            }
            if (variableEntity.StringDeviceVariable != null)
            {
                context.StringDeviceVariable.Remove(variableEntity.StringDeviceVariable);
            }
            if (variableEntity.EnumDeviceVariable != null)
            {
                context.EnumDeviceVariable.Remove(variableEntity.EnumDeviceVariable);
            }
            context.DeviceVariable.Remove(variableEntity);
        }

        /// <summary>
        /// Copies a device variable onto its entities. An enum variable's data type is shared by
        /// name within the device type; its values are matched by ID, new ones added.
        /// </summary>
        private static void WriteDeviceVariable(ZenveVikEntities context, DataAccess.DeviceVariable variableEntity, AbstractDeviceVariable deviceVariable, DataAccess.DeviceType deviceTypeEntity, IDictionary<string, DataAccess.EnumDataType> enumDataTypes)
        {
            variableEntity.DataType = (int)deviceVariable.DataType;
            variableEntity.VariableName = deviceVariable.VariableName;
            variableEntity.DisplayName = deviceVariable.VariableDisplayName;
            variableEntity.Description = deviceVariable.Description;
            variableEntity.Required = deviceVariable.Required;
            variableEntity.Editable = deviceVariable.Editable;
            variableEntity.SortOrder = deviceVariable.SortOrder;
            variableEntity.ShowInGrid = deviceVariable.ShowInGrid;

            switch (deviceVariable.DataType)
            {
                case DeviceVariableDataType.String:
                    var stringDeviceVariable = (StringDeviceVariable)deviceVariable;
                    if (variableEntity.StringDeviceVariable == null)
                    {
                        variableEntity.StringDeviceVariable = new DataAccess.StringDeviceVariable { DeviceVariable = variableEntity };
                    }
                    variableEntity.StringDeviceVariable.DefaultValue = stringDeviceVariable.DefaultValue;
                    variableEntity.StringDeviceVariable.ValidationPattern = stringDeviceVariable.ValidationPattern;
                    break;
                case DeviceVariableDataType.Bool:
                    if (variableEntity.BoolDeviceVariable == null)
                    {
                        variableEntity.BoolDeviceVariable = new DataAccess.BoolDeviceVariable { DeviceVariable = variableEntity };
                    }
                    variableEntity.BoolDeviceVariable.DefaultValue = ((BoolDeviceVariable)deviceVariable).DefaultValue;
                    break;
                case DeviceVariableDataType.Enum:
                    var enumDeviceVariable = (EnumDeviceVariable)deviceVariable;
                    DataAccess.EnumDataType enumDataTypeEntity;
                    if (!enumDataTypes.TryGetValue(enumDeviceVariable.EnumDataType.Name, out enumDataTypeEntity))
                    {
                        enumDataTypeEntity = new DataAccess.EnumDataType { Name = enumDeviceVariable.EnumDataType.Name, DeviceType = deviceTypeEntity };
                        context.EnumDataType.Add(enumDataTypeEntity);
                        enumDataTypes.Add(enumDataTypeEntity.Name, enumDataTypeEntity);
                    }
                    foreach (var enumValue in enumDeviceVariable.EnumDataType.EnumValues)
                    {
                        var enumValueEntity = enumDataTypeEntity.EnumValue.FirstOrDefault(x => (enumValue.ID > 0 && x.ID == enumValue.ID) || string.Equals(x.ValueName, enumValue.ValueName, StringComparison.InvariantCultureIgnoreCase));
                        if (enumValueEntity == null)
                        {
                            enumValueEntity = new DataAccess.EnumValue { EnumDataType = enumDataTypeEntity };
                            enumDataTypeEntity.EnumValue.Add(enumValueEntity);
                        }
                        enumValueEntity.ValueName = enumValue.ValueName;
                        enumValueEntity.ValueDisplayName = enumValue.ValueDisplayName;
                        enumValueEntity.SortOrder = enumValue.SortOrder;
                    }

                    if (variableEntity.EnumDeviceVariable == null)
                    {
                        variableEntity.EnumDeviceVariable = new DataAccess.EnumDeviceVariable { DeviceVariable = variableEntity };
                    }
                    variableEntity.EnumDeviceVariable.EnumDataType = enumDataTypeEntity;
                    variableEntity.EnumDeviceVariable.EnumValue = enumDeviceVariable.DefaultValue != null
                        ? enumDataTypeEntity.EnumValue.First(x => string.Equals(x.ValueName, enumDeviceVariable.DefaultValue.ValueName, StringComparison.InvariantCultureIgnoreCase))
                        : null;
                    break;
                default:
                    throw new EcmServerException("DEVICE_TYPE_NOT_VALID", deviceVariable.DataType.ToString());
            }
        }

        /// <summary>
        /// The variables of a device type as transfer objects, in their sort order.
        /// </summary>
        private static List<AbstractDeviceVariable> ListDeviceVariables(ZenveVikEntities context, int deviceTypeID)
        {
            var variableEntities = context.DeviceVariable
                .Include("BoolDeviceVariable")
                .Include("StringDeviceVariable")
                .Include("EnumDeviceVariable.EnumDataType.EnumValue")
                .Include("EnumDeviceVariable.EnumValue")
                .Where(x => x.DeviceTypeID == deviceTypeID)
                .ToList();
            var enumValueIDs = variableEntities.Where(x => x.EnumDeviceVariable != null).SelectMany(x => x.EnumDeviceVariable.EnumDataType.EnumValue.Select(y => y.ID)).ToList();
            var numAssignments = context.v_EnumValue.Where(x => enumValueIDs.Contains(x.ID)).ToList().ToDictionary(x => x.ID, x => x.NumAssignments ?? 0);

            return variableEntities
                .OrderBy(x => x.SortOrder)
                .ThenBy(x => x.ID)
                .Select(x => CreateDeviceVariable(x, numAssignments))
                .ToList();
        }

        private static AbstractDeviceVariable CreateDeviceVariable(DataAccess.DeviceVariable entity, IDictionary<int, int> numAssignments)
        {
            AbstractDeviceVariable deviceVariable;
            switch ((DeviceVariableDataType)entity.DataType)
            {
                case DeviceVariableDataType.String:
                    deviceVariable = new StringDeviceVariable
                    {
                        DefaultValue = entity.StringDeviceVariable.DefaultValue,
                        ValidationPattern = entity.StringDeviceVariable.ValidationPattern
                    };
                    break;
                case DeviceVariableDataType.Bool:
                    deviceVariable = new BoolDeviceVariable
                    {
                        DefaultValue = entity.BoolDeviceVariable.DefaultValue
                    };
                    break;
                case DeviceVariableDataType.Enum:
                    var enumDataType = entity.EnumDeviceVariable.EnumDataType;
                    deviceVariable = new EnumDeviceVariable
                    {
                        EnumDataType = new EnumDataType
                        {
                            ID = enumDataType.ID,
                            Name = enumDataType.Name,
                            EnumValues = enumDataType.EnumValue.OrderBy(x => x.SortOrder).Select(x => CreateEnumValue(x, numAssignments)).ToList()
                        },
                        DefaultValue = entity.EnumDeviceVariable.EnumValue != null ? CreateEnumValue(entity.EnumDeviceVariable.EnumValue, numAssignments) : null
                    };
                    break;
                default:
                    throw new EcmServerException("DEVICE_TYPE_NOT_VALID", entity.DataType.ToString());
            }

            deviceVariable.ID = entity.ID;
            deviceVariable.VariableName = entity.VariableName;
            deviceVariable.VariableDisplayName = entity.DisplayName;
            deviceVariable.Description = entity.Description;
            deviceVariable.Required = entity.Required;
            deviceVariable.Editable = entity.Editable;
            deviceVariable.SortOrder = entity.SortOrder;
            deviceVariable.ShowInGrid = entity.ShowInGrid;
            return deviceVariable;
        }

        private static EnumValue CreateEnumValue(DataAccess.EnumValue entity, IDictionary<int, int> numAssignments)
        {
            return new EnumValue
            {
                ID = entity.ID,
                ValueName = entity.ValueName,
                ValueDisplayName = entity.ValueDisplayName,
                SortOrder = entity.SortOrder ?? 0,
                NumAssignments = numAssignments.ContainsKey(entity.ID) ? numAssignments[entity.ID] : 0
            };
        }

        private static Device CreateDevice(DataAccess.Device entity, IEnumerable<AbstractDeviceVariable> deviceVariables)
        {
            var assignments = new List<DeviceVariableAssignment>();
            foreach (var deviceVariable in deviceVariables)
            {
                var assignmentEntity = entity.DeviceVariableAssignment.FirstOrDefault(x => x.DeviceVariableID == deviceVariable.ID);
                assignments.Add(assignmentEntity != null
                    ? new DeviceVariableAssignment(assignmentEntity.ID, deviceVariable, assignmentEntity.Value)
                    : new DeviceVariableAssignment(0, deviceVariable, deviceVariable.StringDefaultValue));
            }

            return new Device
            {
                ID = entity.ID,
                Name = entity.Name,
                MacAddress = entity.MacAddress,
                SMBiosGuid = entity.SMBiosGuid,
                CreationTime = entity.CreationTime,
                DeviceTypeID = entity.DeviceTypeID,
                DeviceVariableAssignments = assignments
            };
        }

        /// <summary>
        /// The primary users stored for the device; with an identity, only those it may see.
        /// </summary>
        private ICollection<UserInfo> ListPrimaryUsers(DataAccess.Device entity, WindowsIdentity identity)
        {
            var users = entity.UserDeviceRelation.Where(x => x.User != null).Select(x => x.User);
            if (identity != null)
            {
                var profileIDs = permissionManager.ListProfileIDs("ListUsers", identity);
                var permittedUserIDs = permissionManager.ListProfileUserAccessItems(profileIDs).Select(x => x.UserResourceID).ToList();
                users = users.Where(x => permittedUserIDs.Contains(x.ResourceID));
            }

            return users.Select(x => new UserInfo
            {
                ResourceID = x.ResourceID,
                FullName = x.FullName,
                UserName = x.UserName,
                DomainName = x.DomainName,
                UniqueUserName = x.UniqueUserName
            }).ToList();
        }

        private static List<DeviceVariableItem> CreateDeviceVariableItems(IEnumerable<DeviceVariableAssignment> assignments)
        {
            return (assignments ?? new List<DeviceVariableAssignment>())
                .Where(x => x.DeviceVariable != null)
                .Select(x => new DeviceVariableItem { Name = x.DeviceVariable.VariableName, Value = x.Value })
                .ToList();
        }

        private static ResourceInfo CreateResourceInfo(DataAccess.Device entity)
        {
            return new ResourceInfo
            {
                ResourceID = entity.ID,
                ResourceName = entity.Name,
                ResourceType = ResourceType.Device
            };
        }

        /// <summary>
        /// The collections the device is a direct member of, without the staging collection of its
        /// device type.
        /// </summary>
        private List<string> ListApplicationCollectionIDs(Device device)
        {
            string stagingCollectionID;
            using (var context = new ZenveVikEntities(dbConnection))
            {
                stagingCollectionID = context.DeviceType.Where(x => x.ID == device.DeviceTypeID).Select(x => x.CollectionID).SingleOrDefault();
            }

            return sccmProxy.ListDirectCollectionMembershipItems(device.Name)
                .Select(x => x.CollectionID)
                .Where(x => !string.Equals(x, stagingCollectionID, StringComparison.InvariantCultureIgnoreCase))
                .ToList();
        }

        private HashSet<string> ListDeviceNames()
        {
            using (var context = new ZenveVikEntities(dbConnection))
            {
                return new HashSet<string>(context.Device.Select(x => x.Name).ToList(), StringComparer.InvariantCultureIgnoreCase);
            }
        }

        private static AvailableDevice CreateAvailableDevice(SccmDevice sccmDevice, ICollection<UserInfo> primaryUsers)
        {
            return new AvailableDevice
            {
                ResourceID = sccmDevice.ResourceID,
                Name = sccmDevice.Name,
                MacAddresses = sccmDevice.MacAddresses,
                SMBiosGuid = sccmDevice.SMBiosGuid,
                DeviceVariables = (sccmDevice.DeviceVariables ?? new List<DeviceVariableItem>()).Select(x => new Common.Devices.DeviceVariableItem { Name = x.Name, Value = x.Value }).ToList(),
                PrimaryUsers = primaryUsers
            };
        }

        #endregion
    }
}
