/*
 * Declares the server calls for device types: listing summaries, a template for a new type,
 * reading, adding, updating and deleting one, an analysis, and group compliance values.
 */
using System.Collections.Generic;

namespace Velvenor.ZenveVik.Management.Common.DeviceTypes
{
    public interface IDeviceTypeManager
    {
        ICollection<DeviceTypeInfo> ListDeviceTypeInfos();

        DeviceType GetDeviceType(int deviceTypeID);

        DeviceType CreateDeviceTypeTemplate();

        int AddDeviceType(DeviceType deviceType);

        bool UpdateDeviceType(DeviceType deviceType);

        bool DeleteDeviceType(int deviceTypeID);

        ICollection<DeviceTypeAnalysisItem> GetDeviceTypeAnalysis();

        ICollection<DeviceGroupComplianceValue> ListDeviceGroupComplianceValues(DeviceType deviceType);
    }
}
