/*
 * Declares a single-operation WCF contract that returns the service's VersionInfo, with
 * WcfFaultMessage as its typed fault.
 */
using System;
using System.ServiceModel;
using Velvenor.ZenveVik.Management.Common.Runtime;


namespace Velvenor.ZenveVik.Management.Wcf
{
    [ServiceContract]
    public interface IWcfRuntimeManager
    {
        [OperationContract(Action = "GetVersionInfo")]
        [FaultContract(typeof(WcfFaultMessage))]
        VersionInfo GetVersionInfo();
    }
}
