/*
 * Declares the server calls that run a device action on a device and fetch its result, expand
 * environment variables for a device, and register or fetch client action commands.
 */
namespace Velvenor.ZenveVik.Management.Common.DeviceActions
{
    public interface IDeviceActionManager
    {
        DeviceActionResult ExecDeviceAction(int deviceActionID, int deviceID);

        DeviceActionResult GetDeviceActionResult(int deviceActionResultID);

        string ExpandDeviceEnvironmentVariables(string value, int deviceID, bool expandSystemEnvironmentVariables);

        string RegisterDeviceClientActionCommand(string value, int deviceID);

        string GetDeviceClientActionCommand(string runid);
    }
}
