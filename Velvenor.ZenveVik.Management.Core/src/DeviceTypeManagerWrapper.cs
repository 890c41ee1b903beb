/*
 * Exposes device type operations to callers in a service context. Each call takes the caller's
 * WindowsIdentity from OperationContext, asks the permission manager for that user's profile IDs,
 * checks access, and then hands the work to the database manager. Add, update and delete write an
 * audit entry through the internal logger on success and on failure. Adds are also capped by the
 * licence's device type count. Errors are logged and rethrown unchanged.
 */
using Velvenor.ZenveVik.Management.Common.Devices;

namespace Velvenor.ZenveVik.Management.Core
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using System.Security.Principal;
    using System.ServiceModel;

    using log4net;

    using Velvenor.ZenveVik.Management.Common;
    using Velvenor.ZenveVik.Management.Common.DeviceTypes;
    using Velvenor.ZenveVik.Management.Common.Licensing;

    public class DeviceTypeManagerWrapper : IDeviceTypeManager
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

        private readonly IPermissionManagerInternal permissionManager;

        private readonly IDBManager dbManager;

        private readonly ILoggerInternal logger;

        private readonly LicenseInfo licenseInfo;

        /// <summary>
        /// Guards the count check and the insert in AddDeviceType so the licence limit is tested
        /// and used as one step within this instance.
        /// </summary>
        private readonly object addDeviceTypeLock = new object();

        public DeviceTypeManagerWrapper(IPermissionManagerInternal permissionManager, IDBManager dbManager, ILoggerInternal logger, LicenseInfo licenseInfo)
        {
            this.permissionManager = permissionManager;
            this.dbManager = dbManager;
            this.logger = logger;
            this.licenseInfo = licenseInfo;
        }

        public ICollection<DeviceTypeInfo> ListDeviceTypeInfos()
        {
            // Access filtering is left to the database manager, which receives the identity; this
            // method makes no permission call of its own.
            var identity = OperationContext.Current.ClaimsPrincipal.Identity as WindowsIdentity;

            try
            {
                Log.Debug("ListDeviceTypeInfos");
                var result = this.dbManager.ListDeviceTypeInfos(identity);
                Log.Debug("ListDeviceTypeInfos done");
                return result;
            }
            catch (Exception e)
            {
                Log.Error("ListDeviceTypeInfos failed", e);
                throw;
            }
        }

        public DeviceType GetDeviceType(int deviceTypeID)
        {
            var identity = OperationContext.Current.ClaimsPrincipal.Identity as WindowsIdentity;

            try
            {
                Log.Debug("GetDeviceType");
                var profileIDs = this.permissionManager.ListProfileIDs("GetDeviceType", identity);
                // The caller's profiles must allow this particular device type; if they don't,
                // ACCESS_DENIED is thrown before any data is read.
                if (!this.permissionManager.CheckDeviceTypeContext(deviceTypeID, profileIDs))
                {
                    throw new EcmServerException("ACCESS_DENIED");
                }

                var result = this.dbManager.GetDeviceType(deviceTypeID);
                Log.Debug("GetDeviceType done");
                return result;
            }
            catch (Exception e)
            {
                Log.Error("GetDeviceType failed", e);
                throw;
            }
        }

        public DeviceType CreateDeviceTypeTemplate()
        {
            try
            {
                Log.Debug("CreateDeviceTypeTemplate");
                var result = this.dbManager.CreateDeviceTypeTemplate();
                Log.Debug("CreateDeviceTypeTemplate done");
                return result;
            }
            catch (Exception e)
            {
                Log.Error("CreateDeviceTypeTemplate failed", e);
                throw;
            }
        }

        public int AddDeviceType(DeviceType deviceType)
        {
            if (deviceType == null)
            {
                throw new ArgumentNullException("deviceType");
            }

            var identity = OperationContext.Current.ClaimsPrincipal.Identity as WindowsIdentity;

            try
            {
                Log.Debug("AddDeviceType");
                var profileIDs = this.permissionManager.ListProfileIDs("AddDeviceType", identity);
                var profileConditionValues = permissionManager.ListProfileConditionValues(profileIDs);
                // The new type is refused unless at least one device group compliance value for
                // it, given the caller's profile conditions, is fulfilled.
                if (!this.dbManager.ListDeviceGroupComplianceValues(deviceType, profileConditionValues).Any(x => x.Fulfilled))
                {
                    throw new EcmServerException("ACCESS_DENIED");
                }

                int id;
                lock (this.addDeviceTypeLock)
                {
                    // Counts the stored types plus the new one. With a licence of 10 types and 9
                    // stored, 10 > 10 is false and the add goes ahead; with 10 stored, 11 > 10
                    // throws.
                    if (this.dbManager.GetDeviceTypeCount() + 1 > this.licenseInfo.NumDeviceTypes)
                    {
                        throw new EcmServerException("MAXIMUM_NUMBER_OF_DEVICE_TYPES_REACHED", string.Format("number of allowed device types: {0}", this.licenseInfo.NumDeviceTypes));
                    }

                    id = this.dbManager.AddDeviceType(deviceType);
                }

                // Rereads the stored type by its new ID so the audit entry records the saved
                // state, not the submitted object.
                var newObject = this.dbManager.GetDeviceType(id);
                this.logger.LogInfo(identity.Name, ActionType.AddDeviceType, newObject.ID, newObject);
                Log.Debug("AddDeviceType done");
                return id;
            }
            catch (Exception e)
            {
                // Logs a null ID because the failure may come before an ID exists.
                this.logger.LogError(identity.Name, ActionType.AddDeviceType, null, deviceType, e.Message);
                Log.Error("AddDeviceType failed", e);
                throw;
            }
        }

        public bool UpdateDeviceType(DeviceType deviceType)
        {
            if (deviceType == null)
            {
                throw new ArgumentNullException("deviceType");
            }

            var identity = OperationContext.Current.ClaimsPrincipal.Identity as WindowsIdentity;
            
            try
            {
                Log.Debug("UpdateDeviceType");
                var profileIDs = permissionManager.ListProfileIDs("UpdateDeviceType", identity);
                if (!permissionManager.CheckDeviceTypeContext(deviceType.ID, profileIDs))
                {
                    throw new EcmServerException("ACCESS_DENIED");
                }

                var profileConditionValues = permissionManager.ListProfileConditionValues(profileIDs);
                // Update needs both the per-type context check and at least one fulfilled
                // compliance value, the same rule AddDeviceType uses.
                if (!dbManager.ListDeviceGroupComplianceValues(deviceType, profileConditionValues).Any(x => x.Fulfilled))
                {
                    throw new EcmServerException("ACCESS_DENIED");
                }

                // The caller's name goes to the database manager along with the changes.
                var result = dbManager.UpdateDeviceType(deviceType, identity.Name);
                var newObject = dbManager.GetDeviceType(deviceType.ID);
                logger.LogInfo(identity.Name, ActionType.UpdateDeviceType, newObject.ID, newObject);
                Log.Debug("UpdateDeviceType done");
                return result;
            }
            catch (Exception e)
            {
                logger.LogError(identity.Name, ActionType.UpdateDeviceType, deviceType.ID, deviceType, e.Message);
                Log.Error("UpdateDeviceType failed", e);
                throw;
            }
        }

        public bool DeleteDeviceType(int deviceTypeID)
        {
            var identity = OperationContext.Current.ClaimsPrincipal.Identity as WindowsIdentity;

            try
            {
                Log.Debug("DeleteDeviceType");
                var profileIDs = this.permissionManager.ListProfileIDs("DeleteDeviceType", identity);
                if (!this.permissionManager.CheckDeviceTypeContext(deviceTypeID, profileIDs))
                {
                    throw new EcmServerException("ACCESS_DENIED");
                }

                // Reads the type before deleting it so the audit entry can still record the
                // removed object.
                var newObject = this.dbManager.GetDeviceType(deviceTypeID);
                var result = this.dbManager.DeleteDeviceType(deviceTypeID);
                logger.LogInfo(identity.Name, ActionType.DeleteDeviceType, newObject.ID, newObject);
                Log.Debug("DeleteDeviceType done");
                return result;
            }
            catch (Exception e)
            {
                // The audit entry holds only the requested ID, because the object may not have
                // been read before the failure.
                logger.LogError(identity.Name, ActionType.DeleteDeviceType, deviceTypeID, null, e.Message);
                Log.Error("DeleteDeviceType failed", e);
                throw;
            }
        }

        public ICollection<DeviceTypeAnalysisItem> GetDeviceTypeAnalysis()
        {
            var identity = OperationContext.Current.ClaimsPrincipal.Identity as WindowsIdentity;

            try
            {
                Log.Debug("GetDeviceTypeAnalysis");

                var deviceTypes = this.dbManager.ListDeviceTypeInfos(identity);

                // A null DataRequest is passed, so the device list is fetched without paging or
                // filter settings from this side.
                var deviceListResult = this.dbManager.ListDeviceInfos(identity, null as DataRequest);

                List<DeviceTypeAnalysisItem> result = new List<DeviceTypeAnalysisItem>();

                // Builds one analysis item for each device type visible to the caller, in the
                // order ListDeviceTypeInfos returned them.
                foreach (var deviceTypeInfo in deviceTypes)
                {
                  var item = new DeviceTypeAnalysisItem()
                  {
                      DeviceTypeID = deviceTypeInfo.ID,
                      DeviceTypeName = deviceTypeInfo.Name,
                      DeviceCount = deviceListResult.Items.Count(x => x.DeviceTypeID == deviceTypeInfo.ID)
                  };

                  result.Add(item);
                }

                Log.Debug("GetDeviceTypeAnalysis done");

                return result;
            }
            catch (Exception e)
            {
                Log.Error("GetDeviceTypeAnalysis failed", e);
                throw;
            }
        }


        public ICollection<DeviceGroupComplianceValue> ListDeviceGroupComplianceValues(DeviceType deviceType)
        {
            if (deviceType == null)
            {
                throw new ArgumentNullException("deviceType");
            }

            var identity = OperationContext.Current.ClaimsPrincipal.Identity as WindowsIdentity;

            try
            {
                Log.Debug("ListDeviceGroupComplianceValues");
                var profileIDs = this.permissionManager.ListProfileIDs("ListDeviceGroupComplianceValuesForDeviceType", identity);
                // Types with an ID of zero or less skip the context check, so a type not yet saved
                // can be checked before it exists. Profile condition values still apply below.
                if (deviceType.ID > 0 && !this.permissionManager.CheckDeviceTypeContext(deviceType.ID, profileIDs))
                {
                    throw new EcmServerException("ACCESS_DENIED");
                }

                var profileConditionValues = this.permissionManager.ListProfileConditionValues(profileIDs);
                var result = this.dbManager.ListDeviceGroupComplianceValues(deviceType, profileConditionValues);
                Log.Debug("ListDeviceGroupComplianceValues done");
                return result;
            }
            catch (Exception e)
            {
                Log.Error("ListDeviceGroupComplianceValues failed", e);
                throw;
            }
        }
    }
}
