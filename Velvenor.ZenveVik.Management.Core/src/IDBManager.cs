using System.Collections.Generic;
using System.Globalization;
using System.Security.Principal;

using Velvenor.ZenveVik.Management.Common;
using Velvenor.ZenveVik.Management.Common.DeviceTypes;
using Velvenor.ZenveVik.Management.Common.Devices;
using Velvenor.ZenveVik.Management.Common.Jobs;
using Velvenor.ZenveVik.Management.Common.Permissions;

namespace Velvenor.ZenveVik.Management.Core
{
  /// <summary>
  /// The device and device type store. Changes are written to the database at once; the matching
  /// configuration manager work is announced as jobs through OnNewJob, and CompleteJob takes the
  /// result back into the device state.
  /// </summary>
  public interface IDBManager
  {
    event NewJobHandler OnNewJob;

    void CompleteJob(JobResult jobResult, AbstractJob job);

    /// <summary>
    /// Only the devices the identity may see, paged and filtered by the request.
    /// </summary>
    ListResult<DeviceInfo> ListDeviceInfos(WindowsIdentity identity, DataRequest dataRequest);

    /// <summary>
    /// A null identity reads the device without a permission check, with all its primary users.
    /// </summary>
    Device GetDevice(int deviceID, WindowsIdentity identity);

    Device CreateDeviceTemplate(int deviceTypeID);

    int AddDevice(Device device, bool stageDeviceAfterCreation, WindowsIdentity identity);

    /// <summary>
    /// False when the device equals the stored one and nothing was changed.
    /// </summary>
    bool UpdateDevice(Device device, WindowsIdentity identity);

    bool DeleteDevice(int deviceID, bool deleteSccmObject, string userName);

    int CopyDevice(int templateDeviceID, Device device, CopyOption copyOption, string userName);

    void ReplaceDevice(int deviceIDToReplace, int deviceIDExchange, bool stageDeviceAfterReplacement, string userName);

    void ApplyDeviceConfig(int sourceDeviceID, int destDeviceID, CopyOption copyOption, string userName);

    void ModifyDeviceMacGuid(Device device, bool stageAfterModification, string userName);

    void SynchronizeDevices(IEnumerable<int> deviceIDs, string userName);

    int GetDeviceCount();

    DeviceStateInfo GetDeviceState(int deviceID);

    /// <summary>
    /// Returns the number of device states written.
    /// </summary>
    int UpdateDeviceStates(ICollection<DeviceStateInfo> deviceStates);

    ICollection<StatusMessage> ListStatusViewerMessages(int deviceID, CultureInfo cultureInfo);

    /// <summary>
    /// Devices known to the configuration manager that are not managed here yet.
    /// </summary>
    ICollection<AvailableDevice> ListAvailableDevices(WindowsIdentity identity);

    ICollection<AvailableDeviceInfo> ListAvailableDeviceInfos();

    AvailableDevice GetAvailableDevice(int resourceID, WindowsIdentity identity);

    ICollection<DeviceGroupComplianceValue> ListDeviceGroupComplianceValues(Device device, IEnumerable<ProfileConditionValue> profileConditionValues);

    ICollection<DeviceGroupComplianceValue> ListDeviceGroupComplianceValues(DeviceType deviceType, IEnumerable<ProfileConditionValue> profileConditionValues);

    string ExpandDeviceEnvironmentVariables(string value, int deviceID, bool expandSystemEnvironmentVariables, string userName);

    ICollection<DeviceTypeInfo> ListDeviceTypeInfos(WindowsIdentity identity);

    DeviceType GetDeviceType(int deviceTypeID);

    DeviceType CreateDeviceTypeTemplate();

    int AddDeviceType(DeviceType deviceType);

    bool UpdateDeviceType(DeviceType deviceType, string userName);

    bool DeleteDeviceType(int deviceTypeID);

    int GetDeviceTypeCount();
  }
}
