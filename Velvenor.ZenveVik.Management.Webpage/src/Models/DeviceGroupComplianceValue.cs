/*
 * Web-page copy of one device group's compliance result, with the group's ID and name and whether
 * the group's conditions are met.
 */
using Velvenor.ZenveVik.Management.Lang;

namespace Velvenor.ZenveVik.Management.Webpage.Models
{
    public class DeviceGroupComplianceValue
    {
        public int DeviceGroupID { get; set; }
        public string DeviceGroupName { get; set; }
        public bool Fulfilled { get; set; }

        /// <summary>
        /// Copies the three values field by field. No conversion or validation is done.
        /// </summary>
        public static DeviceGroupComplianceValue ConvertFromServiceObject(Common.DeviceGroupComplianceValue deviceGroupComplianceValue)
        {
            var converteDeviceGroupComplianceValue = new DeviceGroupComplianceValue()
            {
                DeviceGroupID = deviceGroupComplianceValue.DeviceGroupID,
                DeviceGroupName = deviceGroupComplianceValue.DeviceGroupName,
                Fulfilled = deviceGroupComplianceValue.Fulfilled,
            };
            return converteDeviceGroupComplianceValue;
        }
    }
}
