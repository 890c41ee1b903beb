/*
 * Describes a named enumeration as an ordered list of EnumValue entries. Equals compares by value
 * and treats a null list as a valid state, Clone deep-copies the entries, and Validate rejects a
 * missing or empty list and any value or display name repeated without regard to case.
 * EnumDeviceVariable holds one of these and looks up its entries by ValueName.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;
using System.Collections.Generic;
using System.Linq;

namespace Velvenor.ZenveVik.Management.Common.DeviceTypes
{
    [DataContract]
    public class EnumDataType : ICloneable, IValidatableObject
    {
        public EnumDataType()
        { 
        }

        [DataMember]
        public Int32 ID { get; set; }

        [Required(ErrorMessageResourceName = "REQUIRED", ErrorMessageResourceType = typeof(Lang.Resources.ValidationStrings))]
        [StringLength(255, ErrorMessageResourceName = "MAX_LENGTH", ErrorMessageResourceType = typeof(Lang.Resources.ValidationStrings))]
        [DataMember]
        public String Name { get; set; }

        /// <summary>
        /// Required makes a null list fail attribute validation, and Validate reports null and
        /// empty lists separately with their own codes.
        /// </summary>
        [Required(ErrorMessageResourceName = "REQUIRED", ErrorMessageResourceType = typeof(Lang.Resources.ValidationStrings))]
        [DataMember]
        public List<EnumValue> EnumValues { get; set; }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            EnumDataType enumDataType = obj as EnumDataType;
            if (enumDataType == null)
            {
                return false;
            }

            // A null list equals only another null list. Otherwise both lists must hold equal
            // values in the same order.
            return
                enumDataType.ID == this.ID
                && String.Compare(enumDataType.Name, this.Name) == 0
                && ((enumDataType.EnumValues == null && this.EnumValues == null) || (enumDataType.EnumValues != null && this.EnumValues != null && enumDataType.EnumValues.SequenceEqual(this.EnumValues)));
        }

        public override int GetHashCode()
        {
            return this.ID.GetHashCode()
                ^ (!String.IsNullOrEmpty(this.Name) ? this.Name.GetHashCode() : 0)
                ^ (this.EnumValues != null ? this.EnumValues.GetHashCode() : 0);
        }
        
        public object Clone()
        {
            // A null list stays null in the copy. Otherwise every value is cloned, so editing a
            // copied value leaves the original's entries unchanged.
            List<EnumValue> clonedEnumValues = null;
            if (this.EnumValues != null)
            {
                clonedEnumValues = new List<EnumValue>();
                foreach (EnumValue x in this.EnumValues)
                {
                    EnumValue clonedValue = (EnumValue)x.Clone();
                    clonedEnumValues.Add(clonedValue);
                }
            }

            var clone = new EnumDataType
            {
                ID = this.ID,
                Name = this.Name,
                EnumValues = clonedEnumValues
            };

            return clone;
        }

        public IEnumerable<ValidationResult> Validate(ValidationContext validationContext)
        {
            List<ValidationResult> result = new List<ValidationResult>();

            // Validate returns codes rather than text, and the three cases are exclusive: null,
            // empty, or per-value and uniqueness checks.
            if (this.EnumValues == null)
            {
                result.Add(new ValidationResult("ENUM_DATA_TYPE_VALUES_IS_NULL"));
            }
            else if (this.EnumValues.Count() < 1)
            {
                result.Add(new ValidationResult("ENUM_DATA_TYPE_VALUES_IS_EMPTY"));
            }
            else
            {
                foreach (EnumValue v in this.EnumValues)
                {
                    // Each value's own validation results are added before the uniqueness checks
                    // run.
                    result.AddRange(v.Validate());
                }

                //Check if values has unique ValueName
                if (this.EnumValues.Select(x => x.ValueName).Distinct(StringComparer.InvariantCultureIgnoreCase).Count() < this.EnumValues.Count())
                {
                    // Duplicates are found by comparing the distinct count with the total count
                    // under invariant-culture case-insensitive comparison. For example, "On", "ON"
                    // and "Off" give 2 distinct names out of 3 values, so one code is added
                    // however many repeats there are.
                    result.Add(new ValidationResult("ENUM_DATA_TYPE_VALUE_NAME_NOT_UNIQUE"));
                }

                //Check if values has unique ValueDisplayName
                if (this.EnumValues.Select(x => x.ValueDisplayName).Distinct(StringComparer.InvariantCultureIgnoreCase).Count() < this.EnumValues.Count())
                {
                    // This display-name check runs separately from the name check, so both codes
                    // can appear together.
                    result.Add(new ValidationResult("ENUM_DATA_TYPE_VALUE_DISPLAY_NAME_NOT_UNIQUE"));
                }
            }
            
            return result;
        }
    }
}
