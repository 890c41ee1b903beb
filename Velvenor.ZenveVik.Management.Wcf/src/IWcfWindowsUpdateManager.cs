/*
 * Defines a WCF service contract for reading Windows Update state, with one compliance call that
 * takes no arguments and four calls keyed by an integer device ID. Each operation declares
 * WcfFaultMessage as its typed fault.
 */
using Velvenor.ZenveVik.Management.Common.WindowsUpdates;
using System;
using System.Collections.Generic;
using System.ServiceModel;

namespace Velvenor.ZenveVik.Management.Wcf
{
    [ServiceContract]
    public interface IWcfWindowsUpdateManager
    {
        /// <summary>
        /// The explicit Action fixes the SOAP action header, so dispatch does not depend on the
        /// method name.
        /// </summary>
        [OperationContract(Action = "GetWindowsUpdateComplianceInfo"),
        FaultContract(typeof(WcfFaultMessage))]
        WindowsUpdateComplianceInfo GetWindowsUpdateComplianceInfo();

        [OperationContract(Action = "GetWindowsUpdateSummaryState"),
        FaultContract(typeof(WcfFaultMessage))]
        WindowsUpdateSummaryState GetWindowsUpdateSummaryState(int deviceID);

        [OperationContract(Action = "GetWindowsUpdateComplianceData"),
        FaultContract(typeof(WcfFaultMessage))]
        WindowsUpdateComplianceData GetWindowsUpdateComplianceData(int deviceID);

        [OperationContract(Action = "GetWindowsUpdateScanData"),
        FaultContract(typeof(WcfFaultMessage))]
        WindowsUpdateScanData GetWindowsUpdateScanData(int deviceID);

        /// <summary>
        /// The only operation that takes a filter alongside the device ID.
        /// </summary>
        [OperationContract(Action = "ListWindowsUpdateDataItems"),
        FaultContract(typeof(WcfFaultMessage))]
        ICollection<WindowsUpdateData> ListWindowsUpdateDataItems(int deviceID, WindowsUpdateDataFilter filter);
    }
}
