/*
 * Exposes device-action calls to the client. Each call is forwarded unchanged to the WCF
 * device-action proxy and wrapped in ExecuteFunction, so any failure reaches the caller as an
 * EcmServerException.
 */
using Velvenor.ZenveVik.Management.Common.DeviceActions;
using Velvenor.ZenveVik.Management.Wcf;

namespace Velvenor.ZenveVik.Management.Client
{
    internal class DeviceActionManager : AbstractManager, IDeviceActionManager
    {
        /// <summary>
        /// Supplied by the constructor and used by every call. The class holds no other state.
        /// </summary>
        private readonly IWcfDeviceActionManager manager;

        public DeviceActionManager(IWcfDeviceActionManager manager)
        {
            this.manager = manager;
        }

        public DeviceActionResult ExecDeviceAction(int deviceActionID, int deviceID)
        {
            return ExecuteFunction(() => manager.ExecDeviceAction(deviceActionID, deviceID));
        }

        /// <summary>
        /// Looks up a stored result by its own ID instead of running an action.
        /// </summary>
        public DeviceActionResult GetDeviceActionResult(int deviceActionResultID)
        {
            return ExecuteFunction(() => manager.GetDeviceActionResult(deviceActionResultID));
        }

        public string ExpandDeviceEnvironmentVariables(string value, int deviceID, bool expandSystemEnvironmentVariables)
        {
            return ExecuteFunction(() => manager.ExpandDeviceEnvironmentVariables(value, deviceID, expandSystemEnvironmentVariables));
        }

        /// <summary>
        /// Both arguments go to the proxy unchanged, and the returned string is passed back as the
        /// server produced it.
        /// </summary>
        public string RegisterDeviceClientActionCommand(string value, int deviceID)
        {
            return ExecuteFunction(() => manager.RegisterDeviceClientActionCommand(value, deviceID));
        }

        public string GetDeviceClientActionCommand(string runid)
        {
            return ExecuteFunction(() => manager.GetDeviceClientActionCommand(runid));
        }
    }
}
