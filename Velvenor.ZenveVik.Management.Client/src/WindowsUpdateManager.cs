/*
 * Forwards Windows Update compliance and scan queries to an IWcfWindowsUpdateManager proxy. Each
 * query is wrapped as a Func and run through ExecuteFunction from AbstractManager. One query takes
 * no arguments, and the other four are per device, keyed by an int deviceID captured in the
 * closure.
 */
using System;
using System.Collections.Generic;
using Velvenor.ZenveVik.Management.Common.WindowsUpdates;
using Velvenor.ZenveVik.Management.Wcf;

namespace Velvenor.ZenveVik.Management.Client
{
    internal class WindowsUpdateManager : AbstractManager, IWindowsUpdateManager
    {
        private readonly IWcfWindowsUpdateManager manager;

        public WindowsUpdateManager(IWcfWindowsUpdateManager manager)
        {
            this.manager = manager;
        }

        public WindowsUpdateComplianceInfo GetWindowsUpdateComplianceInfo()
        {
            // This query takes no argument, so a method group bound to the proxy replaces a
            // lambda.
            Func<WindowsUpdateComplianceInfo> wcfFunction = manager.GetWindowsUpdateComplianceInfo;
            return ExecuteFunction(wcfFunction);
        }

        /// <summary>
        /// deviceID is captured and forwarded unchanged. The summary, compliance data and scan data
        /// queries differ only in which proxy member they call.
        /// </summary>
        public WindowsUpdateSummaryState GetWindowsUpdateSummaryState(int deviceID)
        {
            Func<WindowsUpdateSummaryState> wcfFunction = () => manager.GetWindowsUpdateSummaryState(deviceID);
            return ExecuteFunction(wcfFunction);
        }

        public WindowsUpdateComplianceData GetWindowsUpdateComplianceData(int deviceID)
        {
            Func<WindowsUpdateComplianceData> wcfFunction = () => manager.GetWindowsUpdateComplianceData(deviceID);
            return ExecuteFunction(wcfFunction);
        }

        public WindowsUpdateScanData GetWindowsUpdateScanData(int deviceID)
        {
            Func<WindowsUpdateScanData> wcfFunction = () => manager.GetWindowsUpdateScanData(deviceID);
            return ExecuteFunction(wcfFunction);
        }

        /// <summary>
        /// filter is forwarded together with deviceID. This layer applies no filtering of its own
        /// to the collection the proxy returns.
        /// </summary>
        public ICollection<WindowsUpdateData> ListWindowsUpdateDataItems(int deviceID, WindowsUpdateDataFilter filter)
        {
            Func<ICollection<WindowsUpdateData>> wcfFunction = () => manager.ListWindowsUpdateDataItems(deviceID, filter);
            return ExecuteFunction(wcfFunction);
        }
    }
}
