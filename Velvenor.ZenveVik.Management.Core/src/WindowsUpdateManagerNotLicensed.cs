/*
 * Implements IWindowsUpdateManager without any data access. Each of its five methods ignores its
 * arguments and throws EcmServerException carrying LICENSE_EXPIRED, so every Windows update
 * request made through it fails with that one code.
 */
using System.Collections.Generic;
using Velvenor.ZenveVik.Management.Common;
using Velvenor.ZenveVik.Management.Common.WindowsUpdates;

namespace Velvenor.ZenveVik.Management.Core
{
    public class WindowsUpdateManagerNotLicensed : IWindowsUpdateManager
    {
        /// <summary>
        /// There is nothing to set up; the type holds no state.
        /// </summary>
        public WindowsUpdateManagerNotLicensed() {}

        public WindowsUpdateComplianceInfo GetWindowsUpdateComplianceInfo()
        {
            throw new EcmServerException("LICENSE_EXPIRED");
        }

        public WindowsUpdateSummaryState GetWindowsUpdateSummaryState(int deviceID)
        {
            throw new EcmServerException("LICENSE_EXPIRED");
        }

        public WindowsUpdateComplianceData GetWindowsUpdateComplianceData(int deviceID)
        {
            throw new EcmServerException("LICENSE_EXPIRED");
        }

        public WindowsUpdateScanData GetWindowsUpdateScanData(int deviceID)
        {
            throw new EcmServerException("LICENSE_EXPIRED");
        }

        public ICollection<WindowsUpdateData> ListWindowsUpdateDataItems(int deviceID, WindowsUpdateDataFilter filter)
        {
            throw new EcmServerException("LICENSE_EXPIRED");
        }
    }
}
