/*
 * Client contract for managed devices: listing, reading, creating, updating, copying, replacing
 * and deleting them, plus their state, ConfigMgr status messages and device group compliance
 * values. Devices are named by int IDs, available devices by a resource ID.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Velvenor.ZenveVik.Management.Common.Devices
{
    public interface IDeviceManager
    {
        ListResult<DeviceInfo> ListDeviceInfos(DataRequest dataRequest = null);

        Device GetDevice(int deviceID);

        Device CreateDeviceTemplate(int deviceTypeID);

        int AddDevice(Device device, bool stageDeviceAfterCreation);

        bool UpdateDevice(Device device);

        bool DeleteDevice(int deviceID, bool deleteSccmObject);

        int CopyDevice(int templateDeviceID, DeviceIdentifier deviceIdentifier, CopyOption copyOption);

        void ReplaceDevice(int deviceIDToReplace, int deviceIDExchange, bool stageDeviceAfterReplacement);

        void ApplyDeviceConfig(int sourceDeviceID, int destDeviceID, CopyOption copyOption);

        /// <summary>
        /// smBiosGuid is nullable, so a caller can pass null for it.
        /// </summary>
        void ModifyDeviceMacGuid(int deviceId, string macAddress, Guid? smBiosGuid, bool stageAfterModification);

        ICollection<AvailableDeviceInfo> ListAvailableDeviceInfos();

        AvailableDevice GetAvailableDevice(int resourceID);

        /// <summary>
        /// Returns the current and previous state and, for a device out of line with ConfigMgr, the
        /// first difference found.
        /// </summary>
        DeviceStateInfo GetDeviceState(int deviceID);

        ICollection<StatusMessage> ListStatusViewerMessages(int deviceID, CultureInfo cultureInfo);

        void SynchronizeDevices(IEnumerable<int> deviceIDs);

        ICollection<DeviceGroupComplianceValue> ListDeviceGroupComplianceValues(Device device);
    }
}
