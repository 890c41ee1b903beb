using System.Collections.Generic;

namespace Velvenor.ZenveVik.Management.Common.Permissions
{
    /// <summary>
    /// Not part of IPermissionManager: clients reach it by casting the permission manager.
    /// </summary>
    public interface IDeviceGroupManager
    {
        ICollection<DeviceGroupInfo> ListDeviceGroupInfos();

        DeviceGroup GetDeviceGroup(int deviceGroupID);

        int AddDeviceGroup(DeviceGroup deviceGroup);

        bool UpdateDeviceGroup(DeviceGroup deviceGroup);

        bool DeleteDeviceGroup(int deviceGroupID);
    }
}
