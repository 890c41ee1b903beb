using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Security.Principal;
using System.ServiceModel;
using Velvenor.ZenveVik.Management.Common;
using Velvenor.ZenveVik.Management.Common.Devices;
using Velvenor.ZenveVik.Management.Common.Licensing;

using log4net;

namespace Velvenor.ZenveVik.Management.Core
{   
    /// <summary>
    /// Service-side entry point for device operations. Each call gets the caller's Windows identity
    /// from the WCF operation context, checks that caller's permission profiles, and passes the
    /// work to dbManager. Changes that succeed are written to the audit logger. Failures of
    /// changing calls are also audited, then rethrown unchanged.
    /// </summary>
    public class DeviceManagerWrapper : IDeviceManager
    {      
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private readonly IPermissionManagerInternal permissionManager;
        private readonly IDBManager dbManager;
        private readonly ILoggerInternal logger;
        private readonly LicenseInfo licenseInfo;

        /// <summary>
        /// Guards the licence count check and the device insert together in AddDevice and
        /// CopyDevice, so the count cannot change between the check and the write.
        /// </summary>
        private readonly object addDeviceLock = new object();

        /// <summary>
        /// All dependencies and the licence info are fixed for the lifetime of the instance.
        /// NumDevices is read from licenseInfo on every add or copy.
        /// </summary>
        public DeviceManagerWrapper(IPermissionManagerInternal permissionManager, IDBManager dbManager, ILoggerInternal logger, LicenseInfo licenseInfo)
        {
            this.permissionManager = permissionManager;
            this.dbManager = dbManager;
            this.logger = logger;
            this.licenseInfo = licenseInfo;
        }

        public ListResult<DeviceInfo> ListDeviceInfos(DataRequest dataRequest = null)
        {
            // Visibility filtering for the caller is left to dbManager, which receives the
            // identity.
            var currentIdentity = OperationContext.Current.ClaimsPrincipal.Identity as WindowsIdentity;
                        
            try
            {
                Log.Debug("ListDeviceInfos");

                var result = dbManager.ListDeviceInfos(currentIdentity, dataRequest);
                                
                Log.Debug("ListDeviceInfos done");
                return result;
            }
            catch (System.Exception ex)
            {
                Log.Debug("ListDeviceInfos failed", ex);
                throw;
            }
        }

        public Device GetDevice(int deviceID)
        {
            var currentIdentity = OperationContext.Current.ClaimsPrincipal.Identity as WindowsIdentity;

            try
            {
                Log.Debug("GetDevice");
                
                Device device = dbManager.GetDevice(deviceID, currentIdentity);

                Log.Debug("GetDevice done");

                return device;
            }
            catch (System.Exception ex)
            {
                Log.Error("GetDevice failed", ex);
                throw;
            }
        }

        public Device CreateDeviceTemplate(int deviceTypeID)
        {
            var currentIdentity = OperationContext.Current.ClaimsPrincipal.Identity as WindowsIdentity;

            try
            {
                Log.Debug("CreateDeviceTemplate");

                var currentProfileIDs = permissionManager.ListProfileIDs("CreateDeviceTemplate", currentIdentity);
                if (!permissionManager.CheckDeviceTypeContext(deviceTypeID, currentProfileIDs))
                {
                    throw new EcmServerException("ACCESS_DENIED");
                }

                var deviceTemplate = dbManager.CreateDeviceTemplate(deviceTypeID);

                Log.Debug("CreateDeviceTemplate done");

                return deviceTemplate;
            } 
            catch (System.Exception ex)
            {
                Log.Error("CreateDeviceTemplate failed", ex);
                throw;
            }
        }

        public int AddDevice(Device device, bool stageDeviceAfterCreation)
        {
            // Checked before the try block, so a missing argument is thrown without an audit
            // entry.
            if (device == null) throw new System.ArgumentNullException("device");

            var currentIdentity = OperationContext.Current.ClaimsPrincipal.Identity as WindowsIdentity;

            try
            {
                Log.Debug("AddDevice");

                var currentProfileIDs = permissionManager.ListProfileIDs("AddDevice", currentIdentity);
                if (!permissionManager.CheckDeviceTypeContext(device.DeviceTypeID, currentProfileIDs))
                {
                    throw new EcmServerException("ACCESS_DENIED");
                }

                if (stageDeviceAfterCreation)
                {
                    bool permissionCheck;
                    // Staging is a separate right. The caller must hold StageDevices at all
                    // (permissionCheck), and those staging profiles must also cover the device
                    // type.
                    var profileIDsStage = permissionManager.ListProfileIDs("StageDevices", currentIdentity, out permissionCheck);

                    if (!permissionCheck)
                    {
                        throw new EcmServerException("ACCESS_DENIED");
                    }

                    if (!permissionManager.CheckDeviceTypeContext(device.DeviceTypeID, profileIDsStage))
                    {
                        throw new EcmServerException("ACCESS_DENIED");
                    }
                }

                var conditionValuesPermissions = permissionManager.ListProfileConditionValues(currentProfileIDs);
                // The caller may only create a device that meets at least one fulfilled group
                // compliance value under their profile conditions. An empty compliance list makes
                // Any false, so the request is denied.
                if (!dbManager.ListDeviceGroupComplianceValues(device, conditionValuesPermissions).Any(x => x.Fulfilled))
                {
                    throw new EcmServerException("ACCESS_DENIED");
                }

                var deviceID = 0;

                // The count check and the insert must run as one step. Otherwise two concurrent
                // adds could both see room for one more device and both insert, going past the
                // licence. The lock serializes AddDevice and CopyDevice calls that go through this
                // instance.
                lock (addDeviceLock)
                {
                    var count = dbManager.GetDeviceCount();
                    // The new device must still fit within the licence. For example, with
                    // NumDevices = 100, a count of 99 is allowed (99 + 1 = 100), while a count of
                    // 100 is rejected.
                    if (count + 1 > licenseInfo.NumDevices)
                    {
                        throw new EcmServerException("MAXIMUM_NUMBER_OF_DEVICES_REACHED", string.Format("number of allowed devices: {0}", licenseInfo.NumDevices));
                    }

                    deviceID = dbManager.AddDevice(device, stageDeviceAfterCreation, currentIdentity);
                }

                // Reads the stored device back without a caller identity, so the audit entry
                // records the device as it was saved. This includes the ID assigned by the
                // database.
                var addedDevice = dbManager.GetDevice(deviceID, null);
                var addDeviceLogData = new AddDeviceLogData { Device = addedDevice, StageAfterCreation = stageDeviceAfterCreation };
                logger.LogInfo(currentIdentity.Name, ActionType.AddDevice, addedDevice.ID, addDeviceLogData);

                Log.Debug("AddDevice done");
                return deviceID;
            }
            catch (System.Exception ex)
            {
                // No device ID exists yet on failure, so the audit entry carries the submitted
                // device instead.
                logger.LogError(currentIdentity.Name, ActionType.AddDevice, null, device, ex.Message);
                Log.Error("AddDevice failed", ex);
                throw;
            }
        }

        public bool UpdateDevice(Device device)
        {
            if (device == null) throw new System.ArgumentNullException("device");

            var currentIdentity = OperationContext.Current.ClaimsPrincipal.Identity as WindowsIdentity;

            try
            {
                Log.Debug("UpdateDevice");                
                var currentProfileIDs = permissionManager.ListProfileIDs("UpdateDevice", currentIdentity);
                // The context check uses the stored device's ID. The compliance check below judges
                // the submitted values, so a change cannot move the device outside the caller's
                // groups.
                if (!permissionManager.CheckDeviceContext(device.ID, currentProfileIDs))
                {
                    throw new EcmServerException("ACCESS_DENIED");
                }

                var conditionValuesPermissions = permissionManager.ListProfileConditionValues(currentProfileIDs);
                if (!dbManager.ListDeviceGroupComplianceValues(device, conditionValuesPermissions).Any(x => x.Fulfilled))
                {
                    throw new EcmServerException("ACCESS_DENIED");
                }

                var resultUpdate = dbManager.UpdateDevice(device, currentIdentity);
                var updatedDevice = dbManager.GetDevice(device.ID, null);

                logger.LogInfo(currentIdentity.Name, ActionType.UpdateDevice, updatedDevice.ID, updatedDevice);

                Log.Debug("UpdateDevice done");
                return resultUpdate;
            }
            catch (System.Exception ex)
            {
                logger.LogError(currentIdentity.Name, ActionType.UpdateDevice, device.ID, device, ex.Message);
                Log.Error("UpdateDevice failed", ex);
                throw;
            }
        }

        public bool DeleteDevice(int deviceID, bool deleteSccmObject)
        {
            var currentIdentity = OperationContext.Current.ClaimsPrincipal.Identity as WindowsIdentity;

            try
            {
                Log.Debug("DeleteDevice");

                var currentProfileIDs = permissionManager.ListProfileIDs("DeleteDevice", currentIdentity);
                if (!permissionManager.CheckDeviceContext(deviceID, currentProfileIDs))
                {
                    throw new EcmServerException("ACCESS_DENIED");
                }

                // Read before deleting, because afterwards the device data is no longer there to
                // record in the audit log.
                var device = dbManager.GetDevice(deviceID, null);
                var resultDeleteDevice = dbManager.DeleteDevice(deviceID, deleteSccmObject, currentIdentity.Name);
                var deleteDeviceLogData = new DeleteDeviceLogData { Device = device, DeleteSccmObject = deleteSccmObject };
                logger.LogInfo(currentIdentity.Name, ActionType.DeleteDevice, device.ID, deleteDeviceLogData);

                Log.Debug("DeleteDevice done");
                return resultDeleteDevice;
            }
            catch (System.Exception ex)
            {
                // The device may not have been loaded yet, so only the requested ID is logged.
                logger.LogError(currentIdentity.Name, ActionType.DeleteDevice, deviceID, null, ex.Message);
                Log.Error("DeleteDevice failed", ex);
                throw;
            }
        }

        public int CopyDevice(int templateDeviceID, DeviceIdentifier deviceIdentifier, CopyOption copyOption)
        {
            // Checked before the try block, so a missing argument is thrown without an audit
            // entry.
            if (deviceIdentifier == null) throw new System.ArgumentNullException("deviceIdentifier");

            var currentIdentity = OperationContext.Current.ClaimsPrincipal.Identity as WindowsIdentity;
            Log.Debug("CopyDevice");

            // Each flag is tested on its own against the combined option. These booleans are
            // computed before the try block so that the failure log can also report them.
            var copyInventory = (copyOption & CopyOption.CopyInventory) == CopyOption.CopyInventory;
            var copyApplications = (copyOption & CopyOption.CopyApplications) == CopyOption.CopyApplications;
            var copyPolicies = (copyOption & CopyOption.CopyPolicies) == CopyOption.CopyPolicies;

            try
            {                
                var currentProfileIDs = permissionManager.ListProfileIDs("CopyDevice", currentIdentity);
                if (!permissionManager.CheckDeviceContext(templateDeviceID, currentProfileIDs))
                {
                    throw new EcmServerException("ACCESS_DENIED");
                }

                var templateDevice = dbManager.GetDevice(templateDeviceID, null); 
                // Work on a clone so the template instance that was read is not changed. The
                // identity fields are replaced before the compliance check, so the check judges
                // the new device as it will be stored.
                var device = (Device)templateDevice.Clone();
                device.Name = deviceIdentifier.Name;
                device.MacAddress = deviceIdentifier.MacAddress;
                device.SMBiosGuid = deviceIdentifier.SMBiosGuid;

                // Copying policies counts as staging the new device, so it also needs the
                // StageDevices permission for the device type.
                if (copyPolicies)
                {
                    bool permissionCheck;
                    var profileIDsStage = permissionManager.ListProfileIDs("StageDevices", currentIdentity, out permissionCheck);

                    if (!permissionCheck)
                    {
                        throw new EcmServerException("ACCESS_DENIED");
                    }

                    if (!permissionManager.CheckDeviceTypeContext(device.DeviceTypeID, profileIDsStage))
                    {
                        throw new EcmServerException("ACCESS_DENIED");
                    }
                }

                var conditionValuesPermissions = permissionManager.ListProfileConditionValues(currentProfileIDs);
                if (!dbManager.ListDeviceGroupComplianceValues(device, conditionValuesPermissions).Any(x => x.Fulfilled))
                {
                    throw new EcmServerException("ACCESS_DENIED");
                }

                // Stays 0 until the locked insert returns the new ID.
                var deviceID = 0;

                lock (addDeviceLock)
                {
                    var count = dbManager.GetDeviceCount();
                    if (count + 1 > licenseInfo.NumDevices)
                    {
                        throw new EcmServerException("MAXIMUM_NUMBER_OF_DEVICES_REACHED", string.Format("number of allowed devices: {0}", licenseInfo.NumDevices));
                    }

                    // The copy is made from the template ID, with the modified clone supplying the
                    // new identity and copyOption choosing which parts are carried over.
                    deviceID = dbManager.CopyDevice(templateDeviceID, device, copyOption, currentIdentity.Name);
                }

                var copiedDevice = dbManager.GetDevice(deviceID, null);
                // The audit entry records both the source and the stored copy, plus which parts
                // were copied.
                var copyLogData = new { SourceDeviceID = templateDevice.ID, SourceDeviceName = templateDevice.Name, CopiedDevice = copiedDevice, CopyInventory = copyInventory, CopyApplications = copyApplications, StageAfterCopy = copyPolicies };
                logger.LogInfo(currentIdentity.Name, ActionType.CopyDevice, deviceID, copyLogData);

                Log.Debug("CopyDevice done");
                return deviceID;
            }
            catch (System.Exception ex)
            {
                var copyLogData = new { TemplateDeviceID = templateDeviceID, CopyDevice = deviceIdentifier, CopyInventory = copyInventory, CopyApplications = copyApplications, StageAfterCopy = copyPolicies };
                logger.LogError(currentIdentity.Name, ActionType.CopyDevice, null, copyLogData, ex.Message);
                Log.Error("CopyDevice failed", ex);
                throw;
            }
        }

        public void ReplaceDevice(int deviceIDToReplace, int deviceIDExchange, bool stageDeviceAfterReplacement)
        {
            var currentIdentity = OperationContext.Current.ClaimsPrincipal.Identity as WindowsIdentity;
            Log.Debug("ReplaceDevice");

            try
            {
                var currentProfileIDs = permissionManager.ListProfileIDs("ReplaceDevice", currentIdentity);
                if (!permissionManager.CheckDeviceContext(deviceIDToReplace, currentProfileIDs))
                {
                    throw new EcmServerException("ACCESS_DENIED");
                }

                // Second device must be in permissions as well
                if (!permissionManager.CheckDeviceContext(deviceIDExchange, currentProfileIDs))
                {
                    throw new EcmServerException("ACCESS_DENIED");
                }

                if (stageDeviceAfterReplacement)
                {
                    bool permissionCheck; 
                    var profileIDsStage = permissionManager.ListProfileIDs("StageDevices", currentIdentity, out permissionCheck);

                    if (!permissionCheck)
                    {
                        throw new EcmServerException("ACCESS_DENIED");
                    }

                    // Staging applies to the device being replaced, so that is the device whose
                    // staging context is checked.
                    if (!permissionManager.CheckDeviceContext(deviceIDToReplace, profileIDsStage))
                    {
                        throw new EcmServerException("ACCESS_DENIED");
                    }
                }

                // Both devices are read before the replacement so the audit entry shows their
                // state beforehand.
                var deviceToReplace = dbManager.GetDevice(deviceIDToReplace, null);
                var deviceToExchange = dbManager.GetDevice(deviceIDExchange, null);
                dbManager.ReplaceDevice(deviceIDToReplace, deviceIDExchange, stageDeviceAfterReplacement, currentIdentity.Name);
                var logData = new { deviceToReplace.ID, deviceToReplace.Name, deviceToReplace.MacAddress, deviceToReplace.SMBiosGuid, DeviceToExchangeID = deviceToExchange.ID, DeviceToMacAddress = deviceToExchange.MacAddress, DeviceToExchangeSMBiosUuid = deviceToExchange.SMBiosGuid, StageDeviceAfterReplacement = stageDeviceAfterReplacement };
                logger.LogInfo(currentIdentity.Name, ActionType.ReplaceDevice, deviceToReplace.ID, logData);

                Log.Debug("ReplaceDevice done");
            }
            catch (System.Exception ex)
            {
                // The devices may not have been loaded when the failure happened, so only the
                // request parameters are logged.
                var deviceIDs = new { DeviceIDToReplace = deviceIDToReplace, DeviceIDExchange = deviceIDExchange, StageDeviceAfterReplacement = stageDeviceAfterReplacement };
                logger.LogError(currentIdentity.Name, ActionType.ReplaceDevice, null, deviceIDs, ex.Message);
                Log.Error("ReplaceDevice failed", ex);
                throw;
            }
        }

        public void ApplyDeviceConfig(int sourceDeviceID, int destDeviceID, CopyOption copyOption)
        {
            var currentIdentity = OperationContext.Current.ClaimsPrincipal.Identity as WindowsIdentity;
            Log.Debug("ApplyDeviceConfig");

            var applyInventory = (copyOption & CopyOption.CopyInventory) == CopyOption.CopyInventory;
            var applyApplications = (copyOption & CopyOption.CopyApplications) == CopyOption.CopyApplications;
            var applyPolicies = (copyOption & CopyOption.CopyPolicies) == CopyOption.CopyPolicies;

            try
            {
                var currentProfileIDs = permissionManager.ListProfileIDs("ApplyDeviceConfig", currentIdentity);
                if (!permissionManager.CheckDeviceContext(sourceDeviceID, currentProfileIDs))
                {
                    throw new EcmServerException("ACCESS_DENIED");
                }

                if (!permissionManager.CheckDeviceContext(destDeviceID, currentProfileIDs))
                {
                    throw new EcmServerException("ACCESS_DENIED");
                }

                if (applyPolicies)
                {
                    bool permissionCheck;
                    var profileIDsStage = permissionManager.ListProfileIDs("StageDevices", currentIdentity, out permissionCheck);

                    if (!permissionCheck)
                    {
                        throw new EcmServerException("ACCESS_DENIED");
                    }

                    // Applying policies stages the destination device, so staging rights are
                    // checked against it.
                    if (!permissionManager.CheckDeviceContext(destDeviceID, profileIDsStage))
                    {
                        throw new EcmServerException("ACCESS_DENIED");
                    }
                }

                // Builds the destination as it would look after applying the config: the source's
                // settings combined with the destination's own ID, name, MAC address and SMBIOS
                // GUID. Compliance is then judged on that result.
                var sourceDevice = dbManager.GetDevice(sourceDeviceID, null);
                var destDevice = dbManager.GetDevice(destDeviceID, null);
                var device = (Device)sourceDevice.Clone();
                device.ID = destDevice.ID;
                device.Name = destDevice.Name;
                device.MacAddress = destDevice.MacAddress;
                device.SMBiosGuid = destDevice.SMBiosGuid;

                var conditionValuesPermissions = permissionManager.ListProfileConditionValues(currentProfileIDs);
                if (!dbManager.ListDeviceGroupComplianceValues(device, conditionValuesPermissions).Any(x => x.Fulfilled))
                {
                    throw new EcmServerException("ACCESS_DENIED");
                }

                // The stored destination is read again after applying, so the audit entry shows
                // the result.
                dbManager.ApplyDeviceConfig(sourceDeviceID, destDeviceID, copyOption, currentIdentity.Name);
                var applyDevice = dbManager.GetDevice(destDeviceID, null);
                var copyLogData = new { SourceDeviceID = sourceDevice.ID, SourceDeviceName = sourceDevice.Name, ApplyDevice = applyDevice, ApplyInventory = applyInventory, ApplyApplications = applyApplications, StageAfterCopy = applyPolicies };
                logger.LogInfo(currentIdentity.Name, ActionType.ApplyDeviceConfig, destDeviceID, copyLogData);

                Log.Debug("ApplyDeviceConfig done");
            }
            catch (System.Exception ex)
            {
                var copyLogData = new { SourceDeviceID = sourceDeviceID, DestinationDeviceID = destDeviceID, ApplyInventory = applyInventory, ApplyApplications = applyApplications, StageAfterCopy = applyPolicies };
                logger.LogError(currentIdentity.Name, ActionType.ApplyDeviceConfig, null, copyLogData, ex.Message);
                Log.Error("ApplyDeviceConfig failed", ex);
                throw;
            }
        }

        public void ModifyDeviceMacGuid(int deviceID, string macAddress, System.Guid? smBiosGuid, bool stageAfterModification)
        {
            var currentidentity = OperationContext.Current.ClaimsPrincipal.Identity as WindowsIdentity;
            Log.Debug("ModifyDeviceMacGuid");

            try
            {
                var currentProfileIDs = permissionManager.ListProfileIDs("ModifyDeviceMacGuid", currentidentity);
                if (!permissionManager.CheckDeviceContext(deviceID, currentProfileIDs))
                {
                    throw new EcmServerException("ACCESS_DENIED");
                }

                if (stageAfterModification)
                {
                    bool permissionCheck; 
                    var profileIDsStage = permissionManager.ListProfileIDs("StageDevices", currentidentity, out permissionCheck);
                    if (!permissionCheck)
                    {
                        throw new EcmServerException("ACCESS_DENIED");
                    }

                    if (!permissionManager.CheckDeviceContext(deviceID, profileIDsStage))
                    {
                        throw new EcmServerException("ACCESS_DENIED");
                    }
                }

                // The old MAC address and SMBIOS GUID are kept before they are overwritten, so the
                // audit entry can show both old and new values.
                var deviceToModify = dbManager.GetDevice(deviceID, null);
                var oldMacAddress = deviceToModify.MacAddress;
                var oldSMBiosUuid = deviceToModify.SMBiosGuid;

                deviceToModify.MacAddress = macAddress;
                deviceToModify.SMBiosGuid = smBiosGuid;
                // A single call stores the new identifiers and, if requested, stages the device.
                dbManager.ModifyDeviceMacGuid(deviceToModify, stageAfterModification, currentidentity.Name);
                var logData = new { deviceToModify.ID, MacAddress = oldMacAddress, SMBiosUUID = oldSMBiosUuid, NewtMacAddress = deviceToModify.MacAddress, NewSMBiosUUID = deviceToModify.SMBiosGuid, Stage = stageAfterModification };
                logger.LogInfo(currentidentity.Name, ActionType.ModifiyDeviceMacGuid, deviceToModify.ID, logData);

                Log.Debug("ModifyDeviceMacGuid done");
            }
            catch (System.Exception ex)
            {
                // Logs the raw request values, because the device may not have been read when the
                // failure happened.
                var parameters = new { deviceID, macAddress, smBiosGuid, stageAfterModification };
                logger.LogError(currentidentity.Name, ActionType.ModifiyDeviceMacGuid, null, parameters, ex.Message);
                Log.Error("ModifyDeviceMacGuid failed", ex);
                throw;
            }
        }

        public ICollection<AvailableDeviceInfo> ListAvailableDeviceInfos()
        {
            try
            {
                Log.Debug("ListAvailableDeviceInfos");

                var result = dbManager.ListAvailableDeviceInfos();

                Log.Debug("ListAvailableDeviceInfos done");
                return result;
            }
            catch (System.Exception ex)
            {
                Log.Error("ListAvailableDeviceInfos failed", ex);
                throw;
            }
        }

        public Velvenor.ZenveVik.Management.Common.Devices.AvailableDevice GetAvailableDevice(int resourceID)
        {
            var currentIdentity = OperationContext.Current.ClaimsPrincipal.Identity as WindowsIdentity;

            try
            {
                Log.Debug("GetAvailableDevice");

                var availableDevice = dbManager.GetAvailableDevice(resourceID, currentIdentity);

                Log.Debug("GetAvailableDevice done");

                return availableDevice;
            }
            catch (System.Exception ex)
            {
                Log.Error("GetAvailableDevice failed", ex);
                throw;
            }
        }

        public Velvenor.ZenveVik.Management.Common.Devices.DeviceStateInfo GetDeviceState(int deviceID)
        {
            var currentIdentity = OperationContext.Current.ClaimsPrincipal.Identity as WindowsIdentity;

            try
            {
                Log.Debug("GetDeviceState");

                // Read-only, but still limited to devices within the caller's profile context.
                var currentProfileIDs = permissionManager.ListProfileIDs("GetDeviceState", currentIdentity);
                if (!permissionManager.CheckDeviceContext(deviceID, currentProfileIDs))
                {
                    throw new EcmServerException("ACCESS_DENIED");
                }

                var deviceState = dbManager.GetDeviceState(deviceID);

                Log.Debug("GetDeviceState done");

                return deviceState;
            }
            catch (System.Exception ex)
            {
                Log.Error("GetDeviceState failed", ex);
                throw;
            }
        }

        public ICollection<StatusMessage> ListStatusViewerMessages(int deviceID, CultureInfo cultureInfo)
        {
            var currentIdentity = OperationContext.Current.ClaimsPrincipal.Identity as WindowsIdentity;

            try
            {
                Log.Debug("ListStatusViewerMessages");

                // Status messages are returned in the requested culture, and only for devices
                // within the caller's context.
                var currentProfileIDs = permissionManager.ListProfileIDs("ListStatusViewerMessages", currentIdentity);
                if (!permissionManager.CheckDeviceContext(deviceID, currentProfileIDs))
                {
                    throw new EcmServerException("ACCESS_DENIED");
                }

                var statusMessages = dbManager.ListStatusViewerMessages(deviceID, cultureInfo);

                Log.Debug("ListStatusViewerMessages done");

                return statusMessages;
            }
            catch (System.Exception ex)
            {
                Log.Error("ListStatusViewerMessages failed", ex);
                throw;
            }
        }

        public void SynchronizeDevices(IEnumerable<int> deviceIDs)
        {
            if(deviceIDs==null) throw new System.ArgumentNullException("deviceIDs");

            var currentIdentity = OperationContext.Current.ClaimsPrincipal.Identity as WindowsIdentity;

            try
            {
                Log.Debug("SynchronizeDevices");

                // Duplicate IDs are removed, so each device is checked and synchronized once. The
                // result is materialized so the caller's sequence is enumerated only here.
                var distinctDeviceIDs = deviceIDs.Distinct().ToList();
                var currentProfileIDs = permissionManager.ListProfileIDs("SynchronizeDevices", currentIdentity);
                if (!permissionManager.CheckDeviceContext(distinctDeviceIDs, currentProfileIDs))
                {
                    throw new EcmServerException("ACCESS_DENIED");
                }
                                
                dbManager.SynchronizeDevices(distinctDeviceIDs, currentIdentity.Name);

                Log.Debug("SynchronizeDevices done");
            }
            catch (System.Exception ex)
            {
                // The caller's original sequence is logged as it was passed, including any
                // duplicates.
                logger.LogError(currentIdentity.Name, ActionType.SynchronizeDevice, null, deviceIDs, ex.Message);
                Log.Error("SynchronizeDevices failed", ex);
                throw;
            }
        }

        public ICollection<DeviceGroupComplianceValue> ListDeviceGroupComplianceValues(Device device)
        {
            if (device == null) throw new System.ArgumentNullException("device");

            var currentIdentity = OperationContext.Current.ClaimsPrincipal.Identity as WindowsIdentity;

            try
            {
                Log.Debug("ListDeviceGroupComplianceValues");

                var currentProfileIDs = permissionManager.ListProfileIDs("ListDeviceGroupComplianceValuesForDevice", currentIdentity);
                // An ID above zero means the device is already stored, so the caller needs rights
                // on it. A device that is not stored yet (ID 0 or less) is only evaluated against
                // the profile conditions.
                if (device.ID > 0 && !permissionManager.CheckDeviceContext(device.ID, currentProfileIDs))
                {
                    throw new EcmServerException("ACCESS_DENIED");
                }

                // The compliance values are returned whether or not they are fulfilled, so the
                // client can show which groups the device meets.
                var conditionValuesPermissions = permissionManager.ListProfileConditionValues(currentProfileIDs);
                var complianceValues = dbManager.ListDeviceGroupComplianceValues(device, conditionValuesPermissions);

                Log.Debug("ListDeviceGroupComplianceValues done");

                return complianceValues;
            }
            catch (System.Exception ex)
            {
                Log.Error("ListDeviceGroupComplianceValues failed", ex);
                throw;
            }
        } 
    }
}
