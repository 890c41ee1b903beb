using Velvenor.ZenveVik.Management.Common;
using Velvenor.ZenveVik.Management.Common.DeviceActions;
using System;

namespace Velvenor.ZenveVik.Management.Core
{
    /// <summary>
    /// Refuses every device action with LICENSE_EXPIRED, without looking at its arguments.
    /// </summary>
    class DeviceActionManagerNotLicensed : IDeviceActionManager
    {
        public DeviceActionManagerNotLicensed()
        {
         
        }

        public DeviceActionResult ExecDeviceAction(Int32 deviceActionID, Int32 deviceID)
        {
            throw new EcmServerException("LICENSE_EXPIRED");
        }

        public DeviceActionResult GetDeviceActionResult(Int32 deviceActionResultID)
        {
            throw new EcmServerException("LICENSE_EXPIRED");
        }

        public String ExpandDeviceEnvironmentVariables(String value, Int32 deviceID, Boolean expandSystemEnvironmentVariables)
        {
            throw new EcmServerException("LICENSE_EXPIRED");
        }

        public String RegisterDeviceClientActionCommand(String value, int deviceID)
        {
            throw new EcmServerException("LICENSE_EXPIRED");
        }

        public String GetDeviceClientActionCommand(String value)
        {
            throw new EcmServerException("LICENSE_EXPIRED");
        }
    }
}
