/*
 * Models a device variable whose value is a boolean, for the management web pages. It copies the
 * shared variable fields to and from the service-layer Common.DeviceTypes.BoolDeviceVariable, and
 * it checks typed text with bool.TryParse. Reading from the service gives the object a fresh Guid.
 * Writing back leaves that Guid out.
 */
using System;
using Velvenor.ZenveVik.Management.Lang;
using Velvenor.ZenveVik.Management.Lang.Resources;

namespace Velvenor.ZenveVik.Management.Webpage.Models
{
    public class BoolDeviceVariable : AbstractDeviceVariable
    {
        /// <summary>
        /// These defaults (false, required) only apply to a new variable created on the page.
        /// ConvertFromServiceObject overwrites both from its object initializer.
        /// </summary>
        public BoolDeviceVariable()
            : base()
        {
            this.DefaultValue = false;
            this.Required = true;
        }

        [LocalizedDisplayName("DEFAULT_VALUE", NameResourceType = typeof(NameStrings))]
        public bool DefaultValue { get; set; }

        public override DeviceVariableDataType DataType
        {
            get { return DeviceVariableDataType.Bool; }
        }

        /// <summary>
        /// Each call produces a new Guid. Converting the same service object twice therefore gives
        /// two page models with different Guid values but the same ID.
        /// </summary>
        public static BoolDeviceVariable ConvertFromServiceObject(Common.DeviceTypes.BoolDeviceVariable serviceBoolDeviceVariable)
        {
            if (serviceBoolDeviceVariable == null)
            {
                throw new ArgumentNullException("serviceBoolDeviceVariable");
            }

            return new BoolDeviceVariable()
            {
                ID = serviceBoolDeviceVariable.ID,
                VariableName = serviceBoolDeviceVariable.VariableName,
                VariableDisplayName = serviceBoolDeviceVariable.VariableDisplayName,
                Description = serviceBoolDeviceVariable.Description,
                Required = serviceBoolDeviceVariable.Required,
                Editable = serviceBoolDeviceVariable.Editable,
                ShowInGrid = serviceBoolDeviceVariable.ShowInGrid,
                SortOrder = serviceBoolDeviceVariable.SortOrder,
                DefaultValue = serviceBoolDeviceVariable.DefaultValue,
                Guid = Guid.NewGuid()
            };
        }

        /// <summary>
        /// The page-only Guid is not copied, so the service object is identified by ID alone.
        /// </summary>
        public static Common.DeviceTypes.BoolDeviceVariable ConvertToServiceObject(BoolDeviceVariable boolDeviceVariable)
        {
            if (boolDeviceVariable == null)
            {
                throw new ArgumentNullException("boolDeviceVariable");
            }

            return new Common.DeviceTypes.BoolDeviceVariable()
            {
                ID = boolDeviceVariable.ID,
                VariableName = boolDeviceVariable.VariableName,
                VariableDisplayName = boolDeviceVariable.VariableDisplayName,
                Description = boolDeviceVariable.Description,
                Required = boolDeviceVariable.Required,
                Editable = boolDeviceVariable.Editable,
                ShowInGrid = boolDeviceVariable.ShowInGrid,
                SortOrder = boolDeviceVariable.SortOrder,
                DefaultValue = boolDeviceVariable.DefaultValue,
            };
        }

        /// <summary>
        /// Returns whether the text parses as a boolean, and gives a normalised form through
        /// valueFormed. Parsing ignores case, so "TRUE" gives true with valueFormed "True". Text
        /// such as "1", "yes" or null gives false with valueFormed left as string.Empty.
        /// </summary>
        public override bool ValidateStringValue(string value, out string valueFormed)
        {
            valueFormed = string.Empty;

            bool result = false;
            bool isValid = bool.TryParse(value, out result);
            if (isValid)
            {
                valueFormed = result.ToString();
            }

            return isValid;
        }
    }
}
