/*
 * Declares a WCF service contract for reading audit log entries, with failures reported to clients
 * as WcfFaultMessage faults.
 */
namespace Velvenor.ZenveVik.Management.Wcf
{
    using System.ServiceModel;

    using Velvenor.ZenveVik.Management.Common;
    using Velvenor.ZenveVik.Management.Common.Audit;

    [ServiceContract]
    public interface IWcfAuditManager
    {
        /// <summary>
        /// Requests dispatch on the SOAP action "ListAudit" rather than the method name.
        /// </summary>
        [OperationContract(Action = "ListAudit")]
        [FaultContract(typeof(WcfFaultMessage))]
        ListResult<AuditLogEntry> ReadAllLogs(DataRequest dataRequest, string searchString);
    }
}
