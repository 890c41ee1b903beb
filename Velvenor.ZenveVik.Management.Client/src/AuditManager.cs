using Velvenor.ZenveVik.Management.Common;
using Velvenor.ZenveVik.Management.Common.Audit;
using Velvenor.ZenveVik.Management.Wcf;

namespace Velvenor.ZenveVik.Management.Client;

/// <summary>
/// The audit management client.
/// </summary>
internal class AuditManager : AbstractManager, IAuditManager
{
    /// <summary>
    /// The reference to the WCF service.
    /// </summary>
    private readonly IWcfAuditManager manager;

    /// <summary>
    /// Initializes a new instance of the <see cref="AuditManager"/> class.
    /// </summary>
    /// <param name="manager">The WCF service.</param>
    public AuditManager(IWcfAuditManager manager)
    {
        // The service proxy is stored as given; no null check is made here, so a null shows up
        // only when a log read runs.
        this.manager = manager;
    }

    /// <summary>
    /// Gets all audit logs
    /// </summary>
    /// <param name="dataRequest">Filters</param>
    /// <param name="searchString">Search string</param>
    /// <returns>Result with all audit logs</returns>
    public ListResult<AuditLogEntry> ReadAllLogs(DataRequest dataRequest, string searchString)
    {
        // The call goes through the inherited ExecuteFunction wrapper rather than straight to the
        // service, so every audit read shares the base class's handling. The lambda defers the
        // remote call until the wrapper invokes it.
        return this.ExecuteFunction(() => manager.ReadAllLogs(dataRequest, searchString));
    }
}
