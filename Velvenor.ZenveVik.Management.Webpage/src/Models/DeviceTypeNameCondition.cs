/*
 * Web-page model of a condition that matches a device's type name against a pattern; it converts
 * to and from the service-layer condition by copying ID and Pattern.
 */
using System;
using System.Web;

namespace Velvenor.ZenveVik.Management.Webpage.Models
{
    public class DeviceTypeNameCondition : AbstractCondition
    {
        public DeviceTypeNameCondition()
        {
            this.Type = ConditionType.DeviceTypeName;
        }

        /// <summary>
        /// Marked new, so it hides the base static converter rather than overriding it; the type
        /// named in the call decides which runs.
        /// </summary>
        static public new AbstractCondition ConvertFromServiceObject(Common.Permissions.DeviceTypeNameCondition serviceDeviceGroup)
        {
            return new DeviceTypeNameCondition() { ID = serviceDeviceGroup.ID, Pattern = serviceDeviceGroup.Pattern };
        }

        public override Common.Permissions.AbstractCondition ConvertToServiceObject()
        {
            return new Common.Permissions.DeviceTypeNameCondition()
            {
                ID = this.ID,
                Pattern = this.Pattern
            };
        }
    }
}
