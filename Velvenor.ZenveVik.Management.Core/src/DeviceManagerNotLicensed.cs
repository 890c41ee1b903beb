/*
 * Implements IDeviceManager so that every device operation (listing, reading, creating, copying,
 * replacing, modifying, status queries and synchronization) throws an EcmServerException with the
 * code "LICENSE_EXPIRED" instead of doing any work. The class holds no state and no method returns
 * normally, so a caller gets the same failure from any call, in any order.
 */
using System;
using System.Collections.Generic;
using Velvenor.ZenveVik.Management.Common.Devices;
using Velvenor.ZenveVik.Management.Common;
using System.Globalization;

namespace Velvenor.ZenveVik.Management.Core
{
    public class DeviceManagerNotLicensed : IDeviceManager
    {
        /// <summary>
        /// Takes no dependencies and sets nothing, so creating an instance cannot fail.
        /// </summary>
        public DeviceManagerNotLicensed()
        {
        }

        /// <summary>
        /// The optional dataRequest is never read, so passing null or any filter ends in the same
        /// exception.
        /// </summary>
        public ListResult<DeviceInfo> ListDeviceInfos(DataRequest dataRequest = null)
        {
            throw new EcmServerException("LICENSE_EXPIRED");
        }

        public Device GetDevice(int deviceID)
        {
            throw new EcmServerException("LICENSE_EXPIRED");
        }

        public Device CreateDeviceTemplate(int deviceTypeID)
        {
            throw new EcmServerException("LICENSE_EXPIRED");
        }

        /// <summary>
        /// Throws before anything is stored, so no device ID is produced and
        /// stageDeviceAfterCreation has no effect.
        /// </summary>
        public int AddDevice(Device device, bool stageDeviceAfterCreation)
        {
            throw new EcmServerException("LICENSE_EXPIRED");
        }

        public bool UpdateDevice(Device device)
        {
            throw new EcmServerException("LICENSE_EXPIRED");
        }

        /// <summary>
        /// No deletion takes place, whichever value deleteSccmObject has.
        /// </summary>
        public bool DeleteDevice(int deviceID, bool deleteSccmObject)
        {
            throw new EcmServerException("LICENSE_EXPIRED");
        }

        public int CopyDevice(int templateDeviceID, DeviceIdentifier deviceIdentifier, CopyOption copyOption)
        {
            throw new EcmServerException("LICENSE_EXPIRED");
        }

        public void ReplaceDevice(int deviceIDToReplace, int deviceIDExchange, bool stageDeviceAfterReplacement)
        {
            throw new EcmServerException("LICENSE_EXPIRED");
        }

        public void ApplyDeviceConfig(int sourceDeviceID, int destDeviceID, CopyOption copyOption)
        {
            throw new EcmServerException("LICENSE_EXPIRED");
        }

        /// <summary>
        /// Neither macAddress nor smBiosGuid is checked, so even invalid values reach the same
        /// exception.
        /// </summary>
        public void ModifyDeviceMacGuid(int deviceId, string macAddress, Guid? smBiosGuid, bool stageAfterModification)
        {
            throw new EcmServerException("LICENSE_EXPIRED");
        }

        public ICollection<AvailableDeviceInfo> ListAvailableDeviceInfos()
        {
            throw new EcmServerException("LICENSE_EXPIRED");
        }

        public AvailableDevice GetAvailableDevice(int resourceID)
        {
            throw new EcmServerException("LICENSE_EXPIRED");
        }

        public DeviceStateInfo GetDeviceState(int deviceID)
        {
            throw new EcmServerException("LICENSE_EXPIRED");
        }

        public ICollection<StatusMessage> ListStatusViewerMessages(int deviceID, CultureInfo cultureInfo)
        {
            throw new EcmServerException("LICENSE_EXPIRED");
        }

        /// <summary>
        /// The sequence is never enumerated, so a null, empty or duplicate-filled deviceIDs gives
        /// the same exception.
        /// </summary>
        public void SynchronizeDevices(IEnumerable<int> deviceIDs)
        {
            throw new EcmServerException("LICENSE_EXPIRED");
        }

        public ICollection<DeviceGroupComplianceValue> ListDeviceGroupComplianceValues(Device device)
        {
            throw new EcmServerException("LICENSE_EXPIRED");
        }
    }
}
