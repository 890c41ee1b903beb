/*
 * Declares a WCF service contract that returns the Windows Update configuration.
 */
namespace Velvenor.ZenveVik.Management.Wcf
{
    using System.ServiceModel;

    using Velvenor.ZenveVik.Management.Common.Config;

    [ServiceContract]
    public interface IWcfConfigManager
    {
        /// <summary>
        /// Dispatches on this explicit action; failures come back as WcfFaultMessage faults.
        /// </summary>
        [OperationContract(Action = "GetWindowsUpdateConfiguration")]
        [FaultContract(typeof(WcfFaultMessage))]
        WindowsUpdateConfiguration GetWindowsUpdateConfiguration();
    }
}
