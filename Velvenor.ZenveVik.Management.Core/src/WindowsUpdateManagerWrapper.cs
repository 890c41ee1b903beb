/*
 * Places a permission check in front of an inner Windows update manager for calls that arrive
 * through WCF. Each method takes the caller's identity from the current OperationContext and asks
 * the permission manager for the caller's profile IDs for the named operation. The compliance-info
 * method then passes the accessible devices down. The per-device methods verify the requested
 * device before delegating. Any exception, including ACCESS_DENIED raised here, is logged and
 * rethrown.
 */
namespace Velvenor.ZenveVik.Management.Core
{
    using System;
    using Velvenor.ZenveVik.Management.Common;
    using Velvenor.ZenveVik.Management.Common.WindowsUpdates;
    using Velvenor.ZenveVik.Management.DataAccess;
    using System.Security.Principal;
    using System.Collections.Generic;
    using log4net;
    using System.ServiceModel;
    using System.Reflection;

    public class WindowsUpdateManagerWrapper : IWindowsUpdateManager
    {
        /// <summary>
        /// This is the source of profile IDs and device checks; each method consults it before
        /// calling windowsUpdateManager.
        /// </summary>
        private readonly IPermissionManagerInternal permissionManager;
        private readonly IWindowsUpdateManagerInternal windowsUpdateManager;

        public WindowsUpdateManagerWrapper(IPermissionManagerInternal permissionManager, IWindowsUpdateManagerInternal windowsUpdateManager)
        {
            this.permissionManager = permissionManager;
            this.windowsUpdateManager = windowsUpdateManager;
        }

        public WindowsUpdateComplianceInfo GetWindowsUpdateComplianceInfo()
        {
            // This line runs before the try block, so a failure here is not logged by this method.
            // It needs a current WCF operation. "as" yields null when the identity is not a
            // WindowsIdentity, and that null is passed on as it is.
            WindowsIdentity identity = OperationContext.Current.ClaimsPrincipal.Identity as WindowsIdentity;

            try
            {
                Log.Debug("GetWindowsUpdateComplianceInfo");
                // The operation name is a string literal that matches this method's name. Renaming
                // the method does not change the name sent to the permission manager.
                ICollection<int> profileIDs = this.permissionManager.ListProfileIDs("GetWindowsUpdateComplianceInfo", identity);
                // This method checks no single device; instead it hands the access items for all
                // of the caller's profiles to the inner manager.
                var profileDeviceAccessItems = this.permissionManager.ListProfileDeviceAccessItems(profileIDs);
                var complianceInfo = this.windowsUpdateManager.GetWindowsUpdateComplianceInfo(profileDeviceAccessItems);
                Log.Debug("GetWindowsUpdateComplianceInfo done");
                return complianceInfo;
            }
            catch (Exception x)
            {
                Log.Debug("GetWindowsUpdateComplianceInfo failed", x);
                throw;
            }
        }

        public WindowsUpdateSummaryState GetWindowsUpdateSummaryState(int deviceID)
        {
            WindowsIdentity identity = OperationContext.Current.ClaimsPrincipal.Identity as WindowsIdentity;

            try
            {
                Log.Debug("GetWindowsUpdateSummaryState");
                ICollection<int> profileIDs = this.permissionManager.ListProfileIDs("GetWindowsUpdateSummaryState", identity);

                // When CheckDeviceContext returns false, ACCESS_DENIED is thrown before the inner
                // manager is called, so no device data is read for that request.
                if (!this.permissionManager.CheckDeviceContext(deviceID, profileIDs))
                {
                    throw new EcmServerException("ACCESS_DENIED");
                }

                WindowsUpdateSummaryState summaryState = this.windowsUpdateManager.GetWindowsUpdateSummaryState(deviceID);
                Log.Debug("GetWindowsUpdateSummaryState done");
                return summaryState;
            }
            catch (Exception x)
            {
                // The ACCESS_DENIED thrown inside the try also lands here, so it is logged and
                // then rethrown with its original stack.
                Log.Error("GetWindowsUpdateSummaryState failed", x);
                throw;
            }
        }

        public WindowsUpdateComplianceData GetWindowsUpdateComplianceData(int deviceID)
        {
            WindowsIdentity identity = OperationContext.Current.ClaimsPrincipal.Identity as WindowsIdentity;

            try
            {
                Log.Debug("GetWindowsUpdateComplianceData");
                ICollection<int> profileIDs = this.permissionManager.ListProfileIDs("GetWindowsUpdateComplianceData", identity);

                // This follows the same check-then-delegate order; moving the delegation above the
                // check would read data before access is verified.
                if (!this.permissionManager.CheckDeviceContext(deviceID, profileIDs))
                {
                    throw new EcmServerException("ACCESS_DENIED");
                }

                WindowsUpdateComplianceData complianceData = this.windowsUpdateManager.GetWindowsUpdateComplianceData(deviceID);
                Log.Debug("GetWindowsUpdateComplianceData done");
                return complianceData;
            }
            catch (Exception x)
            {
                Log.Debug("GetWindowsUpdateComplianceData failed", x);
                throw;
            }
        }

        public WindowsUpdateScanData GetWindowsUpdateScanData(int deviceID)
        {
            WindowsIdentity identity = OperationContext.Current.ClaimsPrincipal.Identity as WindowsIdentity;

            try
            {
                Log.Debug("GetWindowsUpdateScanData");
                ICollection<int> profileIDs = this.permissionManager.ListProfileIDs("GetWindowsUpdateScanData", identity);

                if (!this.permissionManager.CheckDeviceContext(deviceID, profileIDs))
                {
                    throw new EcmServerException("ACCESS_DENIED");
                }

                WindowsUpdateScanData scanData = this.windowsUpdateManager.GetWindowsUpdateScanData(deviceID);
                Log.Debug("GetWindowsUpdateScanData done");
                return scanData;
            }
            catch (Exception x)
            {
                Log.Debug("GetWindowsUpdateScanData failed", x);
                throw;
            }
        }

        public ICollection<WindowsUpdateData> ListWindowsUpdateDataItems(int deviceID, WindowsUpdateDataFilter filter)
        {
            WindowsIdentity identity = OperationContext.Current.ClaimsPrincipal.Identity as WindowsIdentity;

            try
            {
                Log.Debug("ListWindowsUpdateDataItems");
                ICollection<int> profileIDs = this.permissionManager.ListProfileIDs("ListWindowsUpdateDataItems", identity);

                // Only deviceID decides access. The filter goes to the inner manager unchanged.
                if (!this.permissionManager.CheckDeviceContext(deviceID, profileIDs))
                {
                    throw new EcmServerException("ACCESS_DENIED");
                }

                ICollection<WindowsUpdateData> data = this.windowsUpdateManager.ListWindowsUpdateDataItems(deviceID, filter);
                Log.Debug("ListWindowsUpdateDataItems done");
                return data;
            }
            catch (Exception x)
            {
                // Rethrowing keeps EcmServerException codes such as ACCESS_DENIED intact for the
                // caller.
                Log.Debug("ListWindowsUpdateDataItems failed", x);
                throw;
            }
        }

        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    }
}
