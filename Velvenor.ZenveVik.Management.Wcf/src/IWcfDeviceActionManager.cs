using System;
using System.ServiceModel;
using Velvenor.ZenveVik.Management.Common.DeviceActions;

namespace Velvenor.ZenveVik.Management.Wcf
{
    /// <summary>
    /// Runs device actions and the client action commands registered for a device.
    /// </summary>
    [ServiceContract]
    public interface IWcfDeviceActionManager
    {
        [OperationContract(Action = "ExecDeviceAction")]
        [FaultContract(typeof(WcfFaultMessage))]
        DeviceActionResult ExecDeviceAction(int deviceActionID, int deviceID);

        [OperationContract(Action = "GetDeviceActionResult")]
        [FaultContract(typeof(WcfFaultMessage))]
        DeviceActionResult GetDeviceActionResult(int deviceActionResultID);

        [OperationContract(Action = "ExpandDeviceEnvironmentVariables")]
        [FaultContract(typeof(WcfFaultMessage))]
        string ExpandDeviceEnvironmentVariables(string value, int deviceID, bool expandSystemEnvironmentVariables);

        [OperationContract(Action = "RegisterDeviceClientActionCommand")]
        [FaultContract(typeof(WcfFaultMessage))]
        string RegisterDeviceClientActionCommand(string value, int deviceID);

        [OperationContract(Action = "GetDeviceClientActionCommand")]
        [FaultContract(typeof(WcfFaultMessage))]
        string GetDeviceClientActionCommand(string runid);
    }
}
