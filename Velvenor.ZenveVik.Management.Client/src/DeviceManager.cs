/*
 * Client-side device operations, each delegated to the WCF device proxy and wrapped so that errors
 * come back as EcmServerException. A few calls reshape their arguments first. A CultureInfo
 * becomes its LCID, and an enumerable of IDs is copied into a list. That work runs inside the
 * wrapped lambda, so failures there are reported through the same error codes.
 */
using System;
using Velvenor.ZenveVik.Management.Common;
using Velvenor.ZenveVik.Management.Common.Devices;
using Velvenor.ZenveVik.Management.Wcf;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Velvenor.ZenveVik.Management.Client
{
    internal class DeviceManager : AbstractManager, IDeviceManager
    {
        private readonly IWcfDeviceManager manager;

        public DeviceManager(IWcfDeviceManager manager)
        {
            this.manager = manager;
        }

        /// <summary>
        /// The optional dataRequest defaults to null and is forwarded as null. The call goes to the
        /// proxy's ListDeviceInfosNew operation.
        /// </summary>
        public ListResult<DeviceInfo> ListDeviceInfos(DataRequest dataRequest = null) =>
            ExecuteFunction(() => manager.ListDeviceInfosNew(dataRequest));

        /// <summary>
        /// Most members here are single-line wrappers. Anything that returns a value goes through
        /// ExecuteFunction, and the void operations go through ExecuteAction.
        /// </summary>
        public Device GetDevice(int deviceID)
        {
            return ExecuteFunction(() => manager.GetDevice(deviceID));
        }

        public Device CreateDeviceTemplate(int deviceTypeID)
        {
            return ExecuteFunction(() => manager.CreateDeviceTemplate(deviceTypeID));
        }

        public int AddDevice(Device device, bool stageDeviceAfterCreation)
        {
            return ExecuteFunction(() => manager.AddDevice(device, stageDeviceAfterCreation));
        }

        public bool UpdateDevice(Device device)
        {
            return ExecuteFunction(() => manager.UpdateDevice(device));
        }

        public bool DeleteDevice(int deviceID, bool deleteSccmObject)
        {
            return ExecuteFunction(() => manager.DeleteDevice(deviceID, deleteSccmObject));
        }

        public int CopyDevice(int templateDeviceID, DeviceIdentifier deviceIdentifier, CopyOption copyOption)
        {
            return ExecuteFunction(() => manager.CopyDevice(templateDeviceID, deviceIdentifier, copyOption));
        }

        public void ReplaceDevice(int deviceIDToReplace, int deviceIDExchange, bool stageDeviceAfterReplacement)
        {
            ExecuteAction(() => manager.ReplaceDevice(deviceIDToReplace, deviceIDExchange, stageDeviceAfterReplacement));
        }

        public void ApplyDeviceConfig(int sourceDeviceID, int destDeviceID, CopyOption copyOption)
        {
            ExecuteAction(() => manager.ApplyDeviceConfig(sourceDeviceID, destDeviceID, copyOption));
        }

        public void ModifyDeviceMacGuid(int deviceId, string macAddress, Guid? smBiosGuid, bool stageAfterModification)
        {
            ExecuteAction(() => manager.ModifyDeviceMacGuid(deviceId, macAddress, smBiosGuid, stageAfterModification));
        }

        public ICollection<AvailableDeviceInfo> ListAvailableDeviceInfos()
        {
            // The proxy method is passed as a method group because it takes no arguments.
            return ExecuteFunction(manager.ListAvailableDeviceInfos);
        }

        public AvailableDevice GetAvailableDevice(int resourceID)
        {
            return ExecuteFunction(() => manager.GetAvailableDevice(resourceID));
        }

        public DeviceStateInfo GetDeviceState(int deviceID)
        {
            return ExecuteFunction(() => manager.GetDeviceState(deviceID));
        }

        public ICollection<StatusMessage> ListStatusViewerMessages(int deviceID, CultureInfo cultureInfo)
        {
            // Only the LCID of the culture's CompareInfo is sent. A null cultureInfo fails inside
            // the lambda, so ExecuteFunction reports it as UNKNOWN_ERROR instead of a
            // NullReferenceException.
            return ExecuteFunction(() => manager.ListStatusViewerMessages(deviceID, cultureInfo.CompareInfo.LCID));
        }

        public void SynchronizeDevices(IEnumerable<int> deviceIDs)
        {
            // ToList runs inside the lambda, so the sequence is enumerated once before the call. A
            // null deviceIDs is also reported as UNKNOWN_ERROR.
            ExecuteAction(() => manager.SynchronizeDevices(deviceIDs.ToList()));
        }

        public ICollection<DeviceGroupComplianceValue> ListDeviceGroupComplianceValues(Device device)
        {
            // The device is sent to the proxy's ListDeviceGroupComplianceValuesForDevice
            // operation.
            return ExecuteFunction(() => manager.ListDeviceGroupComplianceValuesForDevice(device));
        }
    }
}
