/*
 * Wraps the WCF device-type proxy so that each device-type query or change runs through
 * ExecuteFunction and fails with an EcmServerException. No call depends on another here, and the
 * proxy is the only state.
 */
using System.Collections.Generic;
using Velvenor.ZenveVik.Management.Common;
using Velvenor.ZenveVik.Management.Common.DeviceTypes;
using Velvenor.ZenveVik.Management.Wcf;

namespace Velvenor.ZenveVik.Management.Client
{
    internal class DeviceTypeManager : AbstractManager, IDeviceTypeManager
    {
        private readonly IWcfDeviceTypeManager manager;

        public DeviceTypeManager(IWcfDeviceTypeManager manager)
        {
            this.manager = manager;
        }

        /// <summary>
        /// Operations without parameters pass the proxy method directly as a method group. Those
        /// with parameters use a lambda that captures the arguments.
        /// </summary>
        public ICollection<DeviceTypeInfo> ListDeviceTypeInfos()
        {
            return ExecuteFunction(manager.ListDeviceTypeInfos);
        }

        public DeviceType GetDeviceType(int deviceTypeID)
        {
            return ExecuteFunction(() => manager.GetDeviceType(deviceTypeID));
        }

        public DeviceType CreateDeviceTypeTemplate()
        {
            return ExecuteFunction(manager.CreateDeviceTypeTemplate);
        }

        public int AddDeviceType(DeviceType deviceType)
        {
            return ExecuteFunction(() => manager.AddDeviceType(deviceType));
        }

        /// <summary>
        /// The bool result comes from the proxy unchanged. Failures arrive as exceptions, not as
        /// false, whenever the proxy throws.
        /// </summary>
        public bool UpdateDeviceType(DeviceType deviceType)
        {
            return ExecuteFunction(() => manager.UpdateDeviceType(deviceType));
        }

        public bool DeleteDeviceType(int deviceTypeID)
        {
            return ExecuteFunction(() => manager.DeleteDeviceType(deviceTypeID));
        }

        public ICollection<DeviceTypeAnalysisItem> GetDeviceTypeAnalysis()
        {
            return ExecuteFunction(manager.GetDeviceTypeAnalysis);
        }

        /// <summary>
        /// The device type is sent to the proxy's ListDeviceGroupComplianceValuesForDeviceType
        /// operation, which is separate from the per-device one.
        /// </summary>
        public ICollection<DeviceGroupComplianceValue> ListDeviceGroupComplianceValues(DeviceType deviceType)
        {
            return ExecuteFunction(() => manager.ListDeviceGroupComplianceValuesForDeviceType(deviceType));
        }
    }
}
