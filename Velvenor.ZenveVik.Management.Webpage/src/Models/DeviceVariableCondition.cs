/*
 * Web-page model of a condition that matches a named device variable against a pattern. It extends
 * the shared condition fields with VariableName and converts to and from the service-layer
 * condition by copying ID, Pattern and VariableName.
 */
using Velvenor.ZenveVik.Management.Lang;
using System;
using System.Web;

namespace Velvenor.ZenveVik.Management.Webpage.Models
{
    public class DeviceVariableCondition : AbstractCondition
    {
        public DeviceVariableCondition()
        {
            this.Type = ConditionType.DeviceVariable;
        }

        /// <summary>
        /// Accepts a letter followed by up to 254 letters, digits, underscores or hyphens, so names
        /// run from 1 to 255 characters, and the whole value must match. An empty value is caught
        /// by Required, not by the pattern.
        /// </summary>
        [LocalizedDisplayName("VARIABLE_NAME", NameResourceType = typeof(Lang.Resources.NameStrings))]
        [System.ComponentModel.DataAnnotations.RegularExpression("[A-Za-z]([A-Za-z0-9_]|-){0,254}", ErrorMessageResourceName = "VARIABLE_NAME", ErrorMessageResourceType = typeof(Lang.Resources.ValidationStrings))]
        [System.ComponentModel.DataAnnotations.Required(ErrorMessageResourceName = "REQUIRED", ErrorMessageResourceType = typeof(Lang.Resources.ValidationStrings))]
        public string VariableName { get; set; }

        /// <summary>
        /// Also marked new, hiding the base static converter rather than overriding it.
        /// </summary>
        static public new AbstractCondition ConvertFromServiceObject(Common.Permissions.DeviceVariableCondition serviceDeviceGroup)
        {
            return new DeviceVariableCondition() { ID = serviceDeviceGroup.ID, Pattern = serviceDeviceGroup.Pattern, VariableName = serviceDeviceGroup.VariableName };
        }

        public override Common.Permissions.AbstractCondition ConvertToServiceObject()
        {
            return new Common.Permissions.DeviceVariableCondition()
            {
                ID = this.ID,
                Pattern = this.Pattern,
                VariableName = this.VariableName
            };
        }
    }
}
