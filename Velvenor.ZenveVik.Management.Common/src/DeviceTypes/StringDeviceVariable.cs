/*
 * Defines a string-typed device variable on top of AbstractDeviceVariable, adding an optional
 * regex ValidationPattern and a DefaultValue, both capped in length. DataType is fixed to String,
 * and its setter ignores every assignment, including one made while deserializing.
 * ValidateStringValue checks raw input against Required, a 4000-character limit and the pattern,
 * and returns the accepted text through valueFormed. Equals, GetHashCode and DoClone all cover the
 * same ten properties, so a new property must be added to all three.
 */
using Velvenor.ZenveVik.Management.Lang.Resources;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;
using System.Text.RegularExpressions;
using Newtonsoft.Json;

namespace Velvenor.ZenveVik.Management.Common.DeviceTypes
{
    [DataContract]
    public class StringDeviceVariable : AbstractDeviceVariable
    {
        [StringLength(2000, ErrorMessageResourceName = "MAX_LENGTH", ErrorMessageResourceType = typeof(ValidationStrings))]
        [JsonProperty(Order = 11)]
        [DataMember]
        public string ValidationPattern
        {
            get;
            set;
        }

        [StringLength(4000, ErrorMessageResourceName = "MAX_LENGTH", ErrorMessageResourceType = typeof(ValidationStrings))]
        [JsonProperty(Order = 10)]
        [DataMember]
        public string DefaultValue { get; set; }

        public StringDeviceVariable()
        {
            // DoClone's object initializer runs after this constructor, so a cloned Required value
            // overrides this default.
            Required = false;
        }

        [JsonProperty(Order = 2)]
        [DataMember]
        public override DeviceVariableDataType DataType
        {
            get { return DeviceVariableDataType.String; }
            protected set { }
        }

        /// <summary>
        /// Never returns null: a null or an empty DefaultValue both come back as string.Empty.
        /// </summary>
        public override string StringDefaultValue
        {
            get 
            {
                if (!string.IsNullOrEmpty(DefaultValue))
                {
                    return DefaultValue.ToString();
                }
                return string.Empty; 
            }
        }

        public override bool Equals(object obj)
        {
            if (obj == null) { return false; }

            StringDeviceVariable temp = obj as StringDeviceVariable;

            if (temp == null) { return false; }

            // Each string property is compared with string.Compare equal to 0, so null and empty
            // are treated as different values.
            if (
                   temp.ID == ID
                && (string.Compare(temp.VariableName, VariableName) == 0)
                && (string.Compare(temp.VariableDisplayName, VariableDisplayName) == 0)
                && (string.Compare(temp.Description, Description) == 0)
                && (temp.Required == Required)
                && (temp.Editable == Editable)
                && (temp.SortOrder == SortOrder)
                && (temp.ShowInGrid == ShowInGrid)
                && (string.Compare(temp.ValidationPattern, ValidationPattern) == 0)
                && (string.Compare(temp.DefaultValue, DefaultValue) == 0)
                )
            {
                return true;
            }

            return false;           
        }

        public override int GetHashCode()
        {
            // Null or empty strings contribute 0 to the XOR, so they hash alike even though Equals
            // tells them apart.
            return
                ID.GetHashCode()
                ^ (!string.IsNullOrEmpty(VariableName) ? VariableName.GetHashCode() : 0)
                ^ (!string.IsNullOrEmpty(VariableDisplayName) ? VariableDisplayName.GetHashCode() : 0)
                
                ^ (!string.IsNullOrEmpty(Description) ? Description.GetHashCode() : 0)
                ^ Required.GetHashCode()
                ^ Editable.GetHashCode()
                ^ SortOrder.GetHashCode()
                ^ ShowInGrid.GetHashCode()
                ^ (!string.IsNullOrEmpty(ValidationPattern) ? ValidationPattern.GetHashCode() : 0)
                ^ (!string.IsNullOrEmpty(DefaultValue) ? DefaultValue.GetHashCode() : 0)
                ;

        }

        /// <summary>
        /// Checks run in a fixed order, and valueFormed stays empty on every rejection. For
        /// example, with Required false, "" passes at once. With Required true, null fails. A
        /// 4001-character value always fails. With pattern ^\d+$, "12" passes and gives valueFormed
        /// "12", while "ab" fails.
        /// </summary>
        public override bool ValidateStringValue(string value, out string valueFormed)
        {
            valueFormed = string.Empty;

            if (!Required && string.IsNullOrEmpty(value))
            {
                return true;
            }

            // This limit matches the StringLength on DefaultValue, so any value that passes also
            // fits that property.
            if (!string.IsNullOrEmpty(value) && value.Length > 4000) { return false; }

            // A required but empty value is rejected here, before the pattern is checked.
            if (Required && string.IsNullOrEmpty(value)) { return false; }

            if (!string.IsNullOrEmpty(value) && !string.IsNullOrEmpty(ValidationPattern))
            {
                // Regex.IsMatch succeeds on a match anywhere in the value unless the pattern is
                // anchored, and it throws if ValidationPattern is not a valid regex.
                bool result = Regex.IsMatch(value, ValidationPattern);
                if (result) { valueFormed = value; }
                return result;     
            
            }
            // Reached only with a non-empty value and no pattern, because every empty value has
            // already returned above.
            valueFormed = value;
            return true;            
        }       

        protected override object DoClone()
        {
            return new StringDeviceVariable 
            {
                ID = this.ID,
                VariableName = this.VariableName,
                VariableDisplayName = this.VariableDisplayName,
                Description = this.Description,
                Required = this.Required,
                Editable = this.Editable,
                SortOrder = this.SortOrder,
                ShowInGrid = this.ShowInGrid,
                ValidationPattern = this.ValidationPattern,
                DefaultValue = this.DefaultValue
             
            };

        }
    }
}
