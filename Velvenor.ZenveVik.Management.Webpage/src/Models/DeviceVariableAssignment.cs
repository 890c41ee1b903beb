/*
 * Page model for one value assigned to a device variable. It pairs the variable definition with a
 * raw string Value of at most 4000 characters. In both directions, conversion picks the String,
 * Bool or Enum variable converter by the variable's exact runtime type and passes ID and Value
 * through unchanged. A variable of any other type becomes null. ValidateValue delegates to the
 * variable's own ValidateStringValue.
 */
using System.ComponentModel.DataAnnotations;
using System.Web.Mvc;
using Velvenor.ZenveVik.Management.Lang.Resources;
using Velvenor.ZenveVik.Management.Common.DeviceTypes;
using Velvenor.ZenveVik.Management.Lang;

namespace Velvenor.ZenveVik.Management.Webpage.Models
{
    public class DeviceVariableAssignment
    {
        public int ID { get; set; }
        public AbstractDeviceVariable DeviceVariable { get; set; }
        [StringLength(4000, ErrorMessageResourceName = "MAX_LENGTH", ErrorMessageResourceType = typeof(ValidationStrings))]
        [AllowHtml]
        public string Value { get; set; }
        public DeviceVariableAssignment()
        { }
        /// <summary>
        /// GetType is called on variableAssignment.DeviceVariable with no null check, so a null
        /// variable throws NullReferenceException.
        /// </summary>
        public static DeviceVariableAssignment ConvertFromServiceObject(Common.Devices.DeviceVariableAssignment variableAssignment)
        {
            AbstractDeviceVariable deviceVariable = null;
            if (variableAssignment.DeviceVariable.GetType() == typeof(Common.DeviceTypes.StringDeviceVariable))
            {
                deviceVariable = StringDeviceVariable.ConvertFromServiceObject((Common.DeviceTypes.StringDeviceVariable)variableAssignment.DeviceVariable);
            }
            else if (variableAssignment.DeviceVariable.GetType() == typeof(Common.DeviceTypes.BoolDeviceVariable))
            {
                deviceVariable = BoolDeviceVariable.ConvertFromServiceObject(
                    (Common.DeviceTypes.BoolDeviceVariable)variableAssignment.DeviceVariable);
            }
            else if (variableAssignment.DeviceVariable.GetType() == typeof(Common.DeviceTypes.EnumDeviceVariable))
            {
                deviceVariable = EnumDeviceVariable.ConvertFromServiceObject(
                    (Common.DeviceTypes.EnumDeviceVariable)variableAssignment.DeviceVariable);
            }

            return new DeviceVariableAssignment
            {
                ID = variableAssignment.ID,
                DeviceVariable = deviceVariable,
                Value = variableAssignment.Value
            };
        }

        /// <summary>
        /// Like the inbound converter, this needs DeviceVariable to be set. It builds the service
        /// object through its three-argument constructor.
        /// </summary>
        public Common.Devices.DeviceVariableAssignment ConvertToServiceObject()
        {
            Common.DeviceTypes.AbstractDeviceVariable deviceVariable=null;
            if (this.DeviceVariable.GetType() == typeof(StringDeviceVariable))
            {
                deviceVariable = StringDeviceVariable.ConvertToServiceObject(
                    (StringDeviceVariable)this.DeviceVariable);
            }
            else if (this.DeviceVariable.GetType() == typeof(BoolDeviceVariable))
            {
                deviceVariable = BoolDeviceVariable.ConvertToServiceObject(
                    (BoolDeviceVariable)this.DeviceVariable);
            }
            else if (this.DeviceVariable.GetType() == typeof(EnumDeviceVariable))
            {
                deviceVariable = EnumDeviceVariable.ConvertToServiceObject(
                    (EnumDeviceVariable)this.DeviceVariable);
            }

            return new Common.Devices.DeviceVariableAssignment(this.ID, deviceVariable, this.Value);
        }

        /// <summary>
        /// DeviceVariable must be set before this call. For an enum variable, valueFormed receives
        /// the stored spelling of the matched value name, so "on" comes back as "On" when that is
        /// the name in the data type.
        /// </summary>
        public bool ValidateValue(string value, out string valueFormed)
        {
            return DeviceVariable.ValidateStringValue(value, out valueFormed);
        }
    }
}
