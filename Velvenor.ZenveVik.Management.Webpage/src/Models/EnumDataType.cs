/*
 * Page model of a named enumeration type and its list of allowed values, with static converters to
 * and from Common.DeviceTypes.EnumDataType. Converting from the service object also sorts the
 * values by SortOrder. Converting back keeps the page list's current order. A null entry in the
 * value list is carried across as null in both directions.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Velvenor.ZenveVik.Management.Lang;
using Velvenor.ZenveVik.Management.Lang.Resources;

namespace Velvenor.ZenveVik.Management.Webpage.Models
{
    public class EnumDataType
    {
        [LocalizedDisplayName("ID", NameResourceType = typeof(NameStrings))]
        public int ID { get; set; }

        [StringLength(255, ErrorMessageResourceName = "MAX_LENGTH", ErrorMessageResourceType = typeof(ValidationStrings))]
        [Required(ErrorMessageResourceName = "REQUIRED", ErrorMessageResourceType = typeof(ValidationStrings))]
        [LocalizedDisplayName("NAME", NameResourceType = typeof(NameStrings))]
        public string Name { get; set; }

        /// <summary>
        /// Required on a list rejects only null, so an empty EnumValues list still passes
        /// validation.
        /// </summary>
        [Required(ErrorMessageResourceName = "REQUIRED", ErrorMessageResourceType = typeof(ValidationStrings))]
        [LocalizedDisplayName("ENUM_VALUES", NameResourceType = typeof(NameStrings))]
        public List<EnumValue> EnumValues { get; set; }

        public EnumDataType()
        {
        }

        public EnumDataType(int id, String name, List<EnumValue> enumValues)
        {
            this.ID = id;
            this.Name = name;
            this.EnumValues = enumValues;
        }

        public static EnumDataType ConvertFromServiceObject(Common.DeviceTypes.EnumDataType enumDataType)
        {
            // The sort puts service values with SortOrder 3, 1, 2 into the order 1, 2, 3.
            // List.Sort is not stable, so values with equal SortOrder may come out in either
            // relative order.
            List<EnumValue> enumValues = new List<EnumValue>();
            foreach (var ev in enumDataType.EnumValues)
            {
                EnumValue enumValue = ev == null ? null : EnumValue.ConvertFromServiceObject(ev);
                enumValues.Add(enumValue);
            }
            enumValues.Sort((x1, x2) => x1.SortOrder.CompareTo(x2.SortOrder));
            return new EnumDataType(enumDataType.ID, enumDataType.Name, enumValues);
        }

        /// <summary>
        /// Both enumDataType and its EnumValues are dereferenced directly, so either being null
        /// throws NullReferenceException. Values are sent in list order, with no re-sorting.
        /// </summary>
        public static Common.DeviceTypes.EnumDataType ConvertToServiceObject(EnumDataType enumDataType)
        {
            List<Common.DeviceTypes.EnumValue> enumValues = new List<Common.DeviceTypes.EnumValue>();
            foreach (var ev in enumDataType.EnumValues)
            {
                Common.DeviceTypes.EnumValue enumValue = ev == null
                    ? null
                    : EnumValue.ConvertToServiceObject(ev);
                enumValues.Add(enumValue);
            }

            return new Common.DeviceTypes.EnumDataType
            {
                ID = enumDataType.ID,
                Name = enumDataType.Name,
                EnumValues = enumValues
            };
        }
    }
}
