/*
 * Guards device import operations with permission checks before passing them to the internal
 * import manager. Each call reads the caller's Windows identity from the current WCF operation
 * context. It then checks the rights that identity holds through the permission manager and
 * gathers device, device-type and available-device lists from the database manager. Finally it
 * passes those lists and the identity to the internal manager. Importing takes two calls in order:
 * ReadImportDeviceFile stores the uploaded file and returns its collection ID. ImportDevices later
 * reads that stored file again by ID, and GetImportDeviceHandle polls the handle it returns.
 */
using System.Collections.Generic;
using System.IO;
using System.ServiceModel;
using System.Security.Principal;
using log4net;
using System;
using System.ComponentModel.DataAnnotations;
using System.Reflection;
using System.Linq;
using Velvenor.ZenveVik.Management.Common;
using Velvenor.ZenveVik.Management.Common.DeviceImporting;
using Velvenor.ZenveVik.Management.Common.DeviceTypes;
using Velvenor.ZenveVik.Management.Common.Devices;
namespace Velvenor.ZenveVik.Management.Core
{
    public class DeviceImportManagerWrapper : IDeviceImportManager
    {
        /// <summary>
        /// One logger for the class, named after the declaring type. Every public method logs its
        /// start and finish at debug level and any failure at error level.
        /// </summary>
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private readonly IPermissionManagerInternal permissionManager;
        private readonly IDBManager dbManager;
        private readonly IDeviceImportManagerInternal deviceImportManager;

        /// <summary>
        /// All three collaborators are kept as given, with no null checks here, and are shared by
        /// every call.
        /// </summary>
        public DeviceImportManagerWrapper(IPermissionManagerInternal permissionManager, IDBManager dbManager, IDeviceImportManagerInternal deviceImportManager)
        {
            this.permissionManager = permissionManager;
            this.dbManager = dbManager;
            this.deviceImportManager = deviceImportManager;
        }

        /// <summary>
        /// The caller needs PublishImportDeviceTemplate rights within this device type's context.
        /// Each optional list needs its own list right with unrestricted context. Any failed check
        /// throws ACCESS_DENIED before the internal manager is called.
        /// </summary>
        public Stream PublishImportDeviceTemplate(int deviceTypeID, bool includeAvailableDevices, bool includeExistingDevices)
        {
            // Only valid inside a service operation, where OperationContext.Current is set.
            var windowsIdentity = OperationContext.Current.ClaimsPrincipal.Identity as WindowsIdentity;
            try
            {
                Log.Debug("PublishImportDeviceTemplate");

                var profileIDs = permissionManager.ListProfileIDs("PublishImportDeviceTemplate", windowsIdentity);
                if (!permissionManager.CheckDeviceTypeContext(deviceTypeID, profileIDs))
                    throw new EcmServerException("ACCESS_DENIED");

                IEnumerable<AvailableDevice> availableDevices;
                if (includeAvailableDevices)
                {
                    bool hasAllContext;
                    // The profile IDs returned here are discarded. Only the out flag, meaning
                    // unrestricted context, decides access.
                    permissionManager.ListProfileIDs("ListAvailableDeviceInfos", windowsIdentity, out hasAllContext);
                    if (!hasAllContext)
                        throw new EcmServerException("ACCESS_DENIED");

                    availableDevices = dbManager.ListAvailableDevices(windowsIdentity);
                }
                else
                {
                    availableDevices = new List<AvailableDevice>();
                }

                IEnumerable<DeviceInfo> existingDevices;
                if (includeExistingDevices)
                {
                    bool hasAllContext;
                    permissionManager.ListProfileIDs("ListDeviceInfos", windowsIdentity, out hasAllContext);
                    if (!hasAllContext)
                        throw new EcmServerException("ACCESS_DENIED");

                    FilterSet searchFilter = new FilterSet();
                    // Restricts the device list to devices whose DeviceTypeID equals the requested
                    // type, compared exactly.
                    searchFilter.Filters.Add(new Filter { PropertyName = DeviceFilterProperty.DeviceTypeID.ToString(), Value = deviceTypeID, Option = FilterOption.Equal, IgnoreCase = false });
                    searchFilter.LogicalOperator = LogicalOperator.And;

                    // Skip 0 with Take int.MaxValue asks for every matching device in a single
                    // page.
                    DataRequest request = new DataRequest
                    {
                        SearchFilter = searchFilter,
                        FieldFilters = null,
                        SortOrder = null,
                        Skip = 0,
                        Take = int.MaxValue
                    };

                    existingDevices = dbManager.ListDeviceInfos(windowsIdentity, request).Items;
                }
                else
                {
                    existingDevices = new List<DeviceInfo>();
                }

                // The caller's account name is passed on together with both lists, which are empty
                // when their flag is false.
                var stream = deviceImportManager.PublishImportDeviceTemplate(deviceTypeID, availableDevices, existingDevices, windowsIdentity.Name);

                Log.Debug("PublishImportDeviceTemplate done");

                return stream;
            }
            catch (Exception ex)
            {
                Log.Error("PublishImportDeviceTemplate failed", ex);
                throw;
            }
        }

        /// <summary>
        /// Returns null when the caller sees no device types, and in that case nothing is stored.
        /// Otherwise the stream is saved only after the available-devices check passes, so a denied
        /// caller leaves no stored file behind.
        /// </summary>
        public ImportDeviceCollection ReadImportDeviceFile(Stream stream)
        {
            var windowsIdentity = OperationContext.Current.ClaimsPrincipal.Identity as WindowsIdentity;
            try
            {
                Log.Debug("ReadImportDeviceFile");

                ImportDeviceCollection importDeviceCollection = null;

                var deviceTypeInfos = dbManager.ListDeviceTypeInfos(windowsIdentity);
                if (deviceTypeInfos.Any())
                {
                    DeviceType deviceType;
                    // Unlike the template query, no DataRequest is passed here.
                    var devices = dbManager.ListDeviceInfos(windowsIdentity, null).Items;

                    bool hasAllContext;
                    permissionManager.ListProfileIDs("ListAvailableDeviceInfos", windowsIdentity, out hasAllContext);
                    if (!hasAllContext)
                        throw new EcmServerException("ACCESS_DENIED");

                    var availableDevices = dbManager.ListAvailableDevices(windowsIdentity);

                    // The ID returned here is what ImportDevices later needs to read the same file
                    // again.
                    var importDeviceCollectionID = deviceImportManager.SaveImportDeviceFile(stream);

                    // The result is a deferred parallel query. The projection and each device's
                    // Validate call run only when ImportDeviceItems is enumerated, and because
                    // AsOrdered is not used, the items may not come back in file order. A missing
                    // SMBiosGuid becomes an empty string.
                    var importDeviceItems = deviceImportManager.ReadImportDeviceFile(importDeviceCollectionID, deviceTypeInfos, availableDevices, devices, out deviceType)
                                                               .AsParallel().Select(x => new ImportDeviceItem 
                                                                                         {
                                                                                             DeviceName = x.Device.Name,
                                                                                             MacAddress = x.Device.MacAddress,
                                                                                             SMBiosGuid = x.Device.SMBiosGuid.HasValue ? x.Device.SMBiosGuid.ToString() : string.Empty,
                                                                                             ErrorMessages = x.Device.Validate().Select(y => y.ErrorMessage),
                                                                                             ImportDeviceState = x.ImportDeviceState
                                                                                         });

                    Log.Debug("ReadImportDeviceFile done");

                    // deviceType is the out value set by the read above, so the collection reports
                    // the device type found in the file.
                    return new ImportDeviceCollection
                    {
                        ID = importDeviceCollectionID,
                        DeviceTypeID = deviceType.ID,
                        DeviceTypeName = deviceType.Name,
                        ImportDeviceItems = importDeviceItems
                    };
                }

                return importDeviceCollection;
            }
            catch (Exception ex)
            {
                Log.Error("ReadImportDeviceFile failed", ex);
                throw;
            }
        }

        /// <summary>
        /// Reads the stored file again by collection ID and keeps only the entries named in
        /// deviceNames. Before anything is imported, it checks add, update and stage rights against
        /// what those entries will actually change.
        /// </summary>
        public ImportDeviceHandle ImportDevices(Guid importDeviceCollectionID, IEnumerable<string> deviceNames, ImportDeviceState importDeviceState, bool stageDeviceAfterCreation)
        {
            // Null is rejected before the operation context is touched. An empty list is allowed
            // and simply matches no entries.
            if (deviceNames == null)
                throw new ArgumentNullException("deviceNames");

            var windowsIdentity = OperationContext.Current.ClaimsPrincipal.Identity as WindowsIdentity;
            try
            {
                Log.Debug("ImportDevices");

                var deviceTypeInfos = dbManager.ListDeviceTypeInfos(windowsIdentity);
                var deviceInfos = dbManager.ListDeviceInfos(windowsIdentity, null).Items;

                bool hasAllContext;
                permissionManager.ListProfileIDs("ListAvailableDeviceInfos", windowsIdentity, out hasAllContext);
                if (!hasAllContext)
                    throw new EcmServerException("ACCESS_DENIED");

                var availableDevices = dbManager.ListAvailableDevices(windowsIdentity);

                DeviceType deviceType;
                // This inner join matches names case-insensitively through ToUpper. Names that are
                // not in the file are dropped without error. A name given twice, for example "pc1"
                // and "PC1", yields that file entry twice.
                var reads = deviceImportManager.ReadImportDeviceFile(importDeviceCollectionID, deviceTypeInfos, availableDevices, deviceInfos, out deviceType)
                                               .Join(deviceNames, x => x.Device.Name.ToUpper(), x => x.ToUpper(), (a, b) => a).ToList();

                // HasFlag also matches entries whose state combines CreateDevice with other flags.
                // Add rights are checked once per distinct device type being created.
                var createDeviceTypeIDs = reads.Where(x => x.ImportDeviceState.HasFlag(ImportDeviceState.CreateDevice))
                                               .Select(x => x.Device.DeviceTypeID).Distinct().ToList();

                if (createDeviceTypeIDs.Any())
                {
                    var profileIDs = permissionManager.ListProfileIDs("AddDevice", windowsIdentity);
                    if (!permissionManager.CheckDeviceTypeContext(createDeviceTypeIDs, profileIDs))
                        throw new EcmServerException("ACCESS_DENIED");
                }

                // Update rights are checked against the IDs of existing devices, not against
                // device types.
                var updateDeviceIDs = reads.Where(x => x.ImportDeviceState.HasFlag(ImportDeviceState.UpdateDevice))
                                           .Select(x => x.Device.ID).Distinct().ToList();

                if (updateDeviceIDs.Any())
                {
                    var profileIDs = permissionManager.ListProfileIDs("UpdateDevice", windowsIdentity);
                    if (!permissionManager.CheckDeviceContext(updateDeviceIDs, profileIDs))
                        throw new EcmServerException("ACCESS_DENIED");
                }

                // Staging needs StageDevices rights with unrestricted device-type context. Its
                // profile IDs must also cover every device type being created, even when
                // createDeviceTypeIDs is empty.
                if (stageDeviceAfterCreation)
                {
                    bool hasAllDeviceTypeContext;
                    var profileIDs = permissionManager.ListProfileIDs("StageDevices", windowsIdentity, out hasAllDeviceTypeContext);
                    if (!hasAllDeviceTypeContext)
                        throw new EcmServerException("ACCESS_DENIED");

                    if (!permissionManager.CheckDeviceTypeContext(createDeviceTypeIDs, profileIDs))
                        throw new EcmServerException("ACCESS_DENIED");
                }

                // Only the joined entries are passed on, with the state requested by the caller
                // rather than each entry's own state.
                var importDeviceHandle = deviceImportManager.ImportDevices(reads, importDeviceState, stageDeviceAfterCreation, windowsIdentity);

                Log.Debug("ImportDevices done");

                return importDeviceHandle;
            }
            catch (Exception ex)
            {
                Log.Error("ImportDevices failed", ex);
                throw;
            }
        }

        /// <summary>
        /// Passes the handle ID straight to the internal manager. It makes no identity lookup or
        /// permission check, and only adds logging.
        /// </summary>
        public ImportDeviceHandle GetImportDeviceHandle(Guid importDeviceHandleID)
        {
            try
            {
                Log.Debug("GetImportDeviceHandle");

                var importDeviceHandle = deviceImportManager.GetImportDeviceHandle(importDeviceHandleID);

                Log.Debug("GetImportDeviceHandle done");

                return importDeviceHandle;
            }
            catch (Exception ex)
            {
                Log.Error("GetImportDeviceHandle failed", ex);
                throw;
            }
        }
    }
}
