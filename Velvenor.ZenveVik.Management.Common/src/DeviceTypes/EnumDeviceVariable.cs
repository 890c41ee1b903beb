/*
 * Models a device variable whose value must be one of an EnumDataType's values, with an optional
 * EnumValue as its default. ValidateStringValue checks a raw string against the value names and
 * returns the stored spelling. DoValidate checks that the default matches an entry in the type's
 * list, and DoClone deep-copies the enum type. Equals and GetHashCode cover the fields inherited
 * from AbstractDeviceVariable plus the enum type and the default.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace Velvenor.ZenveVik.Management.Common.DeviceTypes
{
    [DataContract]
    public class EnumDeviceVariable : AbstractDeviceVariable
    {
        public EnumDeviceVariable()
        {
            // A new enum variable starts as optional, which lets ValidateStringValue accept an
            // empty string.
            this.Required = false;
        }

        [Required(ErrorMessageResourceName = "REQUIRED", ErrorMessageResourceType = typeof(Lang.Resources.ValidationStrings))]
        [JsonProperty(Order = 11)]
        [DataMember]
        public EnumDataType EnumDataType { get; set; }

        /// <summary>
        /// The JsonProperty Order values write DataType first, then DefaultValue (10), then
        /// EnumDataType (11).
        /// </summary>
        [JsonProperty(Order = 10)]
        [DataMember]
        public EnumValue DefaultValue { get; set; }

        [JsonProperty(Order = 2)]
        [DataMember]
        public override DeviceVariableDataType DataType
        {
            get
            {
                return DeviceVariableDataType.Enum;
            }
            // The setter discards assignments, so DataType always reads Enum even after
            // deserialization writes to it.
            protected set { }
        }

        public override String StringDefaultValue
        {
            get
            {
                if (this.DefaultValue != null)
                {
                    // The text default is the selected value's ValueName, or an empty string when
                    // no default is set.
                    return this.DefaultValue.ValueName;
                }

                return String.Empty;
            }
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            EnumDeviceVariable enumDeviceVariable = obj as EnumDeviceVariable;
            if (enumDeviceVariable == null)
            {
                return false;
            }

            // Object.Equals handles nulls on both sides before it calls EnumDataType.Equals and
            // EnumValue.Equals, so these members compare by value.
            return
                enumDeviceVariable.ID == this.ID
                && String.Compare(enumDeviceVariable.VariableName, this.VariableName) == 0
                && String.Compare(enumDeviceVariable.VariableDisplayName, this.VariableDisplayName) == 0
                && String.Compare(enumDeviceVariable.Description, this.Description) == 0
                && enumDeviceVariable.Required == this.Required 
                && enumDeviceVariable.Editable == this.Editable
                && enumDeviceVariable.SortOrder == this.SortOrder
                && enumDeviceVariable.ShowInGrid == this.ShowInGrid
                && Object.Equals(enumDeviceVariable.EnumDataType, this.EnumDataType)
                && Object.Equals(enumDeviceVariable.DefaultValue, this.DefaultValue);
        }

        public override int GetHashCode()
        {
            return this.ID.GetHashCode()
                ^ (!String.IsNullOrEmpty(this.VariableName) ? this.VariableName.GetHashCode() : 0)
                ^ (!String.IsNullOrEmpty(this.VariableDisplayName) ? this.VariableDisplayName.GetHashCode() : 0)
                ^ (!String.IsNullOrEmpty(this.Description) ? this.Description.GetHashCode() : 0)
                ^ Required.GetHashCode()
                ^ Editable.GetHashCode()
                ^ SortOrder.GetHashCode()
                ^ ShowInGrid.GetHashCode()
                ^ (this.EnumDataType != null ? this.EnumDataType.GetHashCode() : 0)
                ^ (this.DefaultValue != null ? this.DefaultValue.GetHashCode() : 0);
        }

        public override bool ValidateStringValue(string value, out string valueFormed)
        {
            valueFormed = String.Empty;
            // An optional variable accepts a null or empty input as valid and leaves valueFormed
            // empty.
            if (!this.Required && String.IsNullOrEmpty(value))
            {
                //not required and empty
                return true;
            }

            // The match ignores case. With values "Red" and "Blue", the input "red" returns true
            // and sets valueFormed to "Red", while "green" returns false and leaves it empty.
            var found = this.EnumDataType.EnumValues.Find(x => x.ValueName.Equals(value, StringComparison.InvariantCultureIgnoreCase));
            if (found != null)
            {
                valueFormed = found.ValueName;
            }

            return found != null;
        }

        protected override Object DoClone()
        {
            // The copied default is the entry in this variable's own EnumDataType list whose
            // ValueName matches exactly with case. If there is no default, no list, or no match,
            // the copy's default is null.
            EnumValue clonedDefaultEnumValue = null;
            if (this.DefaultValue != null)
            {
                if (this.EnumDataType != null && this.EnumDataType.EnumValues != null)
                {
                    clonedDefaultEnumValue = this.EnumDataType.EnumValues.Find(x => x.ValueName.Equals(this.DefaultValue.ValueName));
                }
            }

            var clone = new EnumDeviceVariable
            {
                ID = this.ID,
                VariableName = this.VariableName,
                VariableDisplayName = this.VariableDisplayName,
                Description = this.Description,
                Required = this.Required,
                Editable = this.Editable,
                SortOrder = this.SortOrder,
                ShowInGrid = this.ShowInGrid,
                EnumDataType = this.EnumDataType != null ? (EnumDataType)this.EnumDataType.Clone() : null,
                DefaultValue = clonedDefaultEnumValue
            };

            return clone;
        }

        protected override IEnumerable<ValidationResult> DoValidate()
        {
            List<ValidationResult> result = new List<ValidationResult>();

            // The check runs only when a default, an EnumDataType and its value list are all
            // present; otherwise no result is added.
            if(this.DefaultValue != null)
            {
                if (this.EnumDataType != null && this.EnumDataType.EnumValues != null)
                {
                    // The lookup compares ValueName exactly, with case. A found entry must then
                    // also be Equal in every field, including NumAssignments, so a default of
                    // "Red" with 3 assignments against a listed "Red" with 4 still fails.
                    var found = this.EnumDataType.EnumValues.Find(x => x.ValueName.Equals(this.DefaultValue.ValueName));
                    if (found == null )
                    {
                        result.Add(new ValidationResult("DefaultValue not exists in EnumDataType EnumValues"));
                    }
                    else if (found != null && !found.Equals(this.DefaultValue))
                    {
                        result.Add(new ValidationResult("DefaultValue not exists in EnumDataType EnumValues"));
                    }
                }
            }

            return result;
        }
    }
}
