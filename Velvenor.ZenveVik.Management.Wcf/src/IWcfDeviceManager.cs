/*
 * Declares the WCF service contract through which clients list, read, create, copy, replace,
 * update and delete devices, and query their state, status messages and group compliance values.
 * Each operation has a fixed SOAP Action string that the service dispatches on. Each operation
 * also declares WcfFaultMessage as the typed fault a caller may receive. Two list methods exist
 * side by side: an obsolete one that takes a search expression and returns a plain collection, and
 * a newer one that takes a DataRequest and returns a ListResult.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using Velvenor.ZenveVik.Management.Common;
using Velvenor.ZenveVik.Management.Common.Users;
using Velvenor.ZenveVik.Management.Common.Permissions;
using Velvenor.ZenveVik.Management.Common.Devices;

namespace Velvenor.ZenveVik.Management.Wcf
{
    /// <summary>
    /// ServiceContract exposes every member marked OperationContract as an endpoint operation. A
    /// method added here without that attribute would not be callable remotely.
    /// </summary>
    [ServiceContract]
    public interface IWcfDeviceManager
    {
        /// <summary>
        /// Obsolete makes the compiler warn at each C# call site, but the operation stays on the
        /// wire. Removing it or changing its Action string breaks clients that still send it. The
        /// null default applies only to C# callers going through this interface.
        /// </summary>
        [OperationContract(Action = "ListDeviceInfos")]
        [FaultContract(typeof(WcfFaultMessage))]
        [Obsolete]
        ICollection<DeviceInfo> ListDeviceInfos(SearchConditionExpression searchConditionExpression = null);

        /// <summary>
        /// This is the replacement list call. The default value allows a null DataRequest, and the
        /// result comes back as a ListResult rather than a bare collection.
        /// </summary>
        [OperationContract(Action = "ListDeviceInfosNew")]
        [FaultContract(typeof(WcfFaultMessage))]
        ListResult<DeviceInfo> ListDeviceInfosNew(DataRequest dataRequest = null);

        [OperationContract(Action = "GetDevice")]
        [FaultContract(typeof(WcfFaultMessage))]
        Device GetDevice(int deviceID);

        [OperationContract(Action = "CreateDeviceTemplate")]
        [FaultContract(typeof(WcfFaultMessage))]
        Device CreateDeviceTemplate(int deviceTypeID);

        [OperationContract(Action = "AddDevice")]
        [FaultContract(typeof(WcfFaultMessage))]
        int AddDevice(Device device, bool stageDeviceAfterCreation);

        [OperationContract(Action = "UpdateDevice")]
        [FaultContract(typeof(WcfFaultMessage))]
        bool UpdateDevice(Device device);

        [OperationContract(Action = "DeleteDevice")]
        [FaultContract(typeof(WcfFaultMessage))]
        bool DeleteDevice(int deviceID, bool deleteSccmObject);

        /// <summary>
        /// The explicit Action string, not the method name, is what clients match on. Renaming the
        /// method keeps the wire contract, while editing the Action breaks existing callers.
        /// </summary>
        [OperationContract(Action = "CopyDevice")]
        [FaultContract(typeof(WcfFaultMessage))]
        int CopyDevice(int templateDeviceID, DeviceIdentifier deviceIdentifier, CopyOption copyOption);

        [OperationContract(Action = "ReplaceDevice")]
        [FaultContract(typeof(WcfFaultMessage))]
        void ReplaceDevice(int deviceIDToReplace, int deviceIDExchange, bool stageDeviceAfterReplacement);

        [OperationContract(Action = "ApplyDeviceConfig")]
        [FaultContract(typeof(WcfFaultMessage))]
        void ApplyDeviceConfig(int sourceDeviceID, int destDeviceID, CopyOption copyOption);

        /// <summary>
        /// smBiosGuid is a nullable Guid, so callers may send no value for it. The MAC address
        /// string has no type-level constraint here.
        /// </summary>
        [OperationContract(Action = "ModifyDeviceMacGuid")]
        [FaultContract(typeof(WcfFaultMessage))]
        void ModifyDeviceMacGuid(int deviceId, string macAddress, Guid? smBiosGuid, bool stageAfterModification);

        [OperationContract(Action = "ListAvailableDeviceInfos")]
        [FaultContract(typeof(WcfFaultMessage))]
        ICollection<AvailableDeviceInfo> ListAvailableDeviceInfos();

        [OperationContract(Action = "GetAvailableDevice")]
        [FaultContract(typeof(WcfFaultMessage))]
        AvailableDevice GetAvailableDevice(int resourceID);

        [OperationContract(Action = "GetDeviceState")]
        [FaultContract(typeof(WcfFaultMessage))]
        DeviceStateInfo GetDeviceState(int deviceID);

        [OperationContract(Action = "ListStatusViewerMessages")]
        [FaultContract(typeof(WcfFaultMessage))]
        ICollection<StatusMessage> ListStatusViewerMessages(int deviceID, int cultureInfo);

        /// <summary>
        /// SynchronizeDevices takes any number of IDs in one request. Being a void request-reply
        /// operation, it still returns only after the service replies or raises a fault.
        /// </summary>
        [OperationContract(Action = "SynchronizeDevices")]
        [FaultContract(typeof(WcfFaultMessage))]
        void SynchronizeDevices(IEnumerable<int> deviceIDs);

        [OperationContract(Action = "ListDeviceGroupComplianceValuesForDevice")]
        [FaultContract(typeof(WcfFaultMessage))]
        ICollection<DeviceGroupComplianceValue> ListDeviceGroupComplianceValuesForDevice(Device device);
    }
}
