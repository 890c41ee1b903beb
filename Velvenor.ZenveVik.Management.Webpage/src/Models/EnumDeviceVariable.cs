/*
 * Device variable whose values must come from a chosen EnumDataType, with an optional default
 * EnumValue. The converters copy the shared variable fields and convert the data type and the
 * default to and from Common.DeviceTypes.EnumDeviceVariable. Coming from the service side, the
 * variable also gets a fresh Guid, and its default is linked to the matching entry in the data
 * type. ValidateStringValue accepts a blank value when the variable is optional. Otherwise it
 * accepts only a case-insensitive match on a value name.
 */
using System;
using System.Linq;
using Velvenor.ZenveVik.Management.Common.DeviceTypes;
using System.ComponentModel.DataAnnotations;
using Velvenor.ZenveVik.Management.Lang;
using Velvenor.ZenveVik.Management.Lang.Resources;

namespace Velvenor.ZenveVik.Management.Webpage.Models
{
    public class EnumDeviceVariable : AbstractDeviceVariable
    {
        [Required(ErrorMessageResourceName = "REQUIRED", ErrorMessageResourceType = typeof(ValidationStrings))]
        [LocalizedDisplayName("ENUM_DATA_TYPE", NameResourceType = typeof(NameStrings))]
        public EnumDataType EnumDataType { get; set; }

        [LocalizedDisplayName("DEFAULT_VALUE", NameResourceType = typeof(NameStrings))]
        public EnumValue DefaultValue { get; set; }

        /// <summary>
        /// Fixed to Enum, so code that branches on DataType sees every instance of this class as an
        /// enum variable.
        /// </summary>
        public override DeviceVariableDataType DataType
        {
            get { return DeviceVariableDataType.Enum; }
        }

        public EnumDeviceVariable()
        {
        }

        /// <summary>
        /// A null argument throws ArgumentNullException. The data type is converted
        /// unconditionally, which also sorts its values by SortOrder.
        /// </summary>
        public static EnumDeviceVariable ConvertFromServiceObject(Common.DeviceTypes.EnumDeviceVariable serviceEnumDeviceVariable)
        {
            if (serviceEnumDeviceVariable == null)
            {
                throw new ArgumentNullException("serviceEnumDeviceVariable");
            }

            var enumDeviceVariable = new EnumDeviceVariable
            {
                ID = serviceEnumDeviceVariable.ID,
                VariableName = serviceEnumDeviceVariable.VariableName,
                VariableDisplayName = serviceEnumDeviceVariable.VariableDisplayName,
                Description = serviceEnumDeviceVariable.Description,
                Required = serviceEnumDeviceVariable.Required,
                Editable = serviceEnumDeviceVariable.Editable,
                ShowInGrid = serviceEnumDeviceVariable.ShowInGrid,
                SortOrder = serviceEnumDeviceVariable.SortOrder,

                EnumDataType = EnumDataType.ConvertFromServiceObject(serviceEnumDeviceVariable.EnumDataType),
                DefaultValue = serviceEnumDeviceVariable.DefaultValue == null ? null : EnumValue.ConvertFromServiceObject(serviceEnumDeviceVariable.DefaultValue)
            };

            // Finds the data type entry with the same ID as the default and copies its Guid onto
            // the default. The default then carries the same Guid as its entry in the list.
            if (enumDeviceVariable.DefaultValue != null)
            {
                var guid = enumDeviceVariable.EnumDataType.EnumValues.Where(v => v.ID == enumDeviceVariable.DefaultValue.ID).Select(v => v.Guid).FirstOrDefault();
                if (guid != null)
                {
                    enumDeviceVariable.DefaultValue.Guid = guid;
                }
            }
            // A new Guid is generated on every call, so converting the same service object twice
            // gives two different Guids.
            enumDeviceVariable.Guid = Guid.NewGuid();

            return enumDeviceVariable;
        }

        /// <summary>
        /// A null argument throws ArgumentNullException. The Guid set during inbound conversion is
        /// not copied to the service object.
        /// </summary>
        public static Common.DeviceTypes.EnumDeviceVariable ConvertToServiceObject(EnumDeviceVariable enumDeviceVariable)
        {
            if (enumDeviceVariable == null)
            {
                throw new ArgumentNullException("enumDeviceVariable");
            }
            var serviceEnumDeviceVariable = new Common.DeviceTypes.EnumDeviceVariable();

            serviceEnumDeviceVariable.ID = enumDeviceVariable.ID;
            serviceEnumDeviceVariable.VariableName = enumDeviceVariable.VariableName;
            serviceEnumDeviceVariable.VariableDisplayName = enumDeviceVariable.VariableDisplayName;
            serviceEnumDeviceVariable.Description = enumDeviceVariable.Description;
            serviceEnumDeviceVariable.Required = enumDeviceVariable.Required;
            serviceEnumDeviceVariable.Editable = enumDeviceVariable.Editable;
            serviceEnumDeviceVariable.ShowInGrid = enumDeviceVariable.ShowInGrid;
            serviceEnumDeviceVariable.SortOrder = enumDeviceVariable.SortOrder;

            serviceEnumDeviceVariable.EnumDataType = EnumDataType.ConvertToServiceObject(enumDeviceVariable.EnumDataType);
            serviceEnumDeviceVariable.DefaultValue = enumDeviceVariable.DefaultValue == null
                ? null
                : EnumValue.ConvertToServiceObject(enumDeviceVariable.DefaultValue);
            return serviceEnumDeviceVariable;
        }

        /// <summary>
        /// valueFormed is always reset to empty first. Traces: optional variable with "" gives true
        /// with valueFormed empty. "red" against a stored "Red" gives true with valueFormed "Red".
        /// "blue" with no such name gives false with valueFormed empty. A required variable given
        /// "" passes only if some value name equals "" ignoring case.
        /// </summary>
        public override bool ValidateStringValue(String value, out String valueFormed)
        {
            valueFormed = string.Empty;

            if (!Required && string.IsNullOrEmpty(value))
            {
                return true;
            }

            // SingleOrDefault throws InvalidOperationException if two value names differ only in
            // case and both match the input.
            EnumValue enumValue = EnumDataType.EnumValues.SingleOrDefault(x => x.ValueName.Equals(value, StringComparison.InvariantCultureIgnoreCase));
            if (enumValue != null)
            {
                valueFormed = enumValue.ValueName;
            }

            return enumValue != null;
        }
    }
}
