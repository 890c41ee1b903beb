/*
 * Converts a device-name permission condition between this web model and the service-layer
 * Common.Permissions type, copying only ID and Pattern each way. The constructor sets Type so
 * every instance is tagged as a device-name condition.
 */
using System;
using System.Web;
using Velvenor.ZenveVik.Management.Webpage.Helpers;
using Velvenor.ZenveVik.Management.Lang;

namespace Velvenor.ZenveVik.Management.Webpage.Models
{
    public class DeviceNameCondition : AbstractCondition
    {
        public DeviceNameCondition(): base()
        {
            Type = ConditionType.DeviceName;
        }

        /// <summary>
        /// Returns the base type so callers can handle it like other conditions; a null argument
        /// throws when its properties are read.
        /// </summary>
        public static AbstractCondition ConvertFromServiceObject(Common.Permissions.DeviceNameCondition serviceDeviceGroup)
        {
            AbstractCondition model = new DeviceNameCondition
            {
                ID = serviceDeviceGroup.ID,
                Pattern = serviceDeviceGroup.Pattern
            };

            return model;
        }

        public override Common.Permissions.AbstractCondition ConvertToServiceObject()
        {
            // Builds a new service object, so any properties besides ID and Pattern keep their
            // defaults.
            var model = new Common.Permissions.DeviceNameCondition
            { 
                ID = this.ID,
                Pattern = this.Pattern
            };

            return model;
        }
    }
}
