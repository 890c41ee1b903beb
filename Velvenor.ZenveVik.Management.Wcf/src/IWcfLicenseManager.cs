/*
 * Declares a single-operation WCF contract that returns the service's LicenseInfo, with
 * WcfFaultMessage as its typed fault.
 */
using System;
using System.ServiceModel;
using Velvenor.ZenveVik.Management.Common.Licensing;


namespace Velvenor.ZenveVik.Management.Wcf
{
    [ServiceContract]
    public interface IWcfLicenseManager
    {
        [OperationContract(Action = "GetLicenseInfo")]
        [FaultContract(typeof(WcfFaultMessage))]
        LicenseInfo GetLicenseInfo();
    }
}
