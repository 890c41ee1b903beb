using System;
using System.Collections.Generic;
using System.IO;
using System.ServiceModel;
using Velvenor.ZenveVik.Management.Common.DeviceImporting;

namespace Velvenor.ZenveVik.Management.Wcf
{
    /// <summary>
    /// Bulk import of devices from a template file; an import runs on the service and is followed
    /// through its handle.
    /// </summary>
    [ServiceContract]
    public interface IWcfDeviceImportManager
    {
        [OperationContract(Action = "PublishImportDeviceTemplate")]
        [FaultContract(typeof(WcfFaultMessage))]
        Stream PublishImportDeviceTemplate(int deviceTypeID, bool includeAvailableDevices, bool includeExistingDevices);

        [OperationContract(Action = "ReadImportDeviceFile")]
        [FaultContract(typeof(WcfFaultMessage))]
        ImportDeviceCollection ReadImportDeviceFile(Stream stream);

        [OperationContract(Action = "ImportDevices")]
        [FaultContract(typeof(WcfFaultMessage))]
        ImportDeviceHandle ImportDevices(Guid importDeviceCollectionID, IEnumerable<string> deviceNames, ImportDeviceState importDeviceState,
            bool stageDeviceAfterCreation);

        [OperationContract(Action = "GetImportDeviceHandle")]
        [FaultContract(typeof(WcfFaultMessage))]
        ImportDeviceHandle GetImportDeviceHandle(Guid importDeviceHandleID);
    }
}
