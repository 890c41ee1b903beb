using System;
using System.ServiceModel;
using Velvenor.ZenveVik.Management.Common;

namespace Velvenor.ZenveVik.Management.Wcf
{
    /// <summary>
    /// The one contract the service endpoint exposes: every manager contract the client's
    /// managers take, plus the server state.
    /// </summary>
    [ServiceContract]
    public interface IWcfDaemon : IWcfLicenseManager, IWcfRuntimeManager, IWcfJobManager, IWcfDeviceActionManager, IWcfPermissionManager,
        IWcfUserManager, IWcfDeviceImportManager, IWcfStagingManager, IWcfWindowsUpdateManager, IWcfSoftwareManager, IWcfDeviceManager,
        IWcfDeviceTypeManager
    {
        [OperationContract(Action = "GetServerState")]
        [FaultContract(typeof(WcfFaultMessage))]
        ServerState GetServerState();
    }
}
