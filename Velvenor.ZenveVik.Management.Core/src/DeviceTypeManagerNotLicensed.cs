/*
 * Implements the device type manager for the unlicensed case: every operation throws an
 * EcmServerException with the code LICENSE_EXPIRED and touches no data or permissions.
 */
namespace Velvenor.ZenveVik.Management.Core
{
    using System.Collections.Generic;
    using Velvenor.ZenveVik.Management.Common;
    using Velvenor.ZenveVik.Management.Common.DeviceTypes;

    /// <summary>
    /// Each of the eight interface members throws at once, so callers get the same licence error
    /// whichever operation they try.
    /// </summary>
    public class DeviceTypeManagerNotLicensed : IDeviceTypeManager
    {
        public ICollection<DeviceTypeInfo> ListDeviceTypeInfos()
        {
            throw new EcmServerException("LICENSE_EXPIRED");
        }

        public DeviceType GetDeviceType(int deviceTypeID)
        {
            throw new EcmServerException("LICENSE_EXPIRED");
        }

        public DeviceType CreateDeviceTypeTemplate()
        {
            throw new EcmServerException("LICENSE_EXPIRED");
        }

        public int AddDeviceType(DeviceType deviceType)
        {
            throw new EcmServerException("LICENSE_EXPIRED");
        }

        public bool UpdateDeviceType(DeviceType deviceType)
        {
            throw new EcmServerException("LICENSE_EXPIRED");
        }

        public bool DeleteDeviceType(int deviceTypeID)
        {
            throw new EcmServerException("LICENSE_EXPIRED");
        }

        public ICollection<DeviceTypeAnalysisItem> GetDeviceTypeAnalysis()
        {
            throw new EcmServerException("LICENSE_EXPIRED");
        }

        public ICollection<DeviceGroupComplianceValue> ListDeviceGroupComplianceValues(DeviceType deviceType)
        {
            throw new EcmServerException("LICENSE_EXPIRED");
        }


    }
}
