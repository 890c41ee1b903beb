/*
 * Declares the WCF service contract for device types: listing summaries, reading one by ID,
 * creating a template, adding, updating, deleting, and fetching analysis items and group
 * compliance values for a type. Every operation carries an explicit Action string that clients
 * must match exactly, and each declares WcfFaultMessage as its typed fault.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using Velvenor.ZenveVik.Management.Common;
using Velvenor.ZenveVik.Management.Common.Users;
using Velvenor.ZenveVik.Management.Common.Permissions;
using Velvenor.ZenveVik.Management.Common.DeviceTypes;

namespace Velvenor.ZenveVik.Management.Wcf
{
    [ServiceContract]
    public interface IWcfDeviceTypeManager
    {
        [OperationContract(Action = "ListDeviceTypeInfos")]
        [FaultContract(typeof(WcfFaultMessage))]
        ICollection<DeviceTypeInfo> ListDeviceTypeInfos();

        [OperationContract(Action = "GetDeviceType")]
        [FaultContract(typeof(WcfFaultMessage))]
        DeviceType GetDeviceType(int deviceTypeID);

        /// <summary>
        /// This call takes no arguments, unlike the device template call, which needs a device type
        /// ID.
        /// </summary>
        [OperationContract(Action = "CreateDeviceTypeTemplate")]
        [FaultContract(typeof(WcfFaultMessage))]
        DeviceType CreateDeviceTypeTemplate();

        [OperationContract(Action = "AddDeviceType")]
        [FaultContract(typeof(WcfFaultMessage))]
        int AddDeviceType(DeviceType deviceType);

        [OperationContract(Action = "UpdateDeviceType")]
        [FaultContract(typeof(WcfFaultMessage))]
        bool UpdateDeviceType(DeviceType deviceType);

        [OperationContract(Action = "DeleteDeviceType")]
        [FaultContract(typeof(WcfFaultMessage))]
        bool DeleteDeviceType(int deviceTypeID);

        [OperationContract(Action = "GetDeviceTypeAnalysis")]
        [FaultContract(typeof(WcfFaultMessage))]
        ICollection<DeviceTypeAnalysisItem> GetDeviceTypeAnalysis();

        /// <summary>
        /// It receives a whole DeviceType rather than an ID, so the full object is serialized into
        /// the request.
        /// </summary>
        [OperationContract(Action = "ListDeviceGroupComplianceValuesForDeviceType")]
        [FaultContract(typeof(WcfFaultMessage))]
        ICollection<DeviceGroupComplianceValue> ListDeviceGroupComplianceValuesForDeviceType(DeviceType deviceType);
    }
}
