using System;
using System.Collections.Generic;
using System.ServiceModel;
using Velvenor.ZenveVik.Management.Common.Permissions;

namespace Velvenor.ZenveVik.Management.Wcf
{
    /// <summary>
    /// Also exposed through IWcfPermissionManager, which inherits this contract.
    /// </summary>
    [ServiceContract]
    public interface IWcfDeviceGroupManager
    {
        [OperationContract(Action = "ListDeviceGroupInfos")]
        [FaultContract(typeof(WcfFaultMessage))]
        ICollection<DeviceGroupInfo> ListDeviceGroupInfos();

        [OperationContract(Action = "GetDeviceGroup")]
        [FaultContract(typeof(WcfFaultMessage))]
        DeviceGroup GetDeviceGroup(int deviceGroupID);

        [OperationContract(Action = "AddDeviceGroup")]
        [FaultContract(typeof(WcfFaultMessage))]
        int AddDeviceGroup(DeviceGroup deviceGroup);

        [OperationContract(Action = "UpdateDeviceGroup")]
        [FaultContract(typeof(WcfFaultMessage))]
        bool UpdateDeviceGroup(DeviceGroup deviceGroup);

        [OperationContract(Action = "DeleteDeviceGroup")]
        [FaultContract(typeof(WcfFaultMessage))]
        bool DeleteDeviceGroup(int deviceGroupID);
    }
}
