/*
 * Boolean device variable whose default is a plain bool, so it always counts as required and
 * always has a non-empty string default ("True" or "False"), which means the base Validate check
 * never fails for it. Equality, hashing and DoClone each cover the same nine fields, and
 * ValidateStringValue normalizes user text to the framework's bool spelling.
 */
using System.Runtime.Serialization;

namespace Velvenor.ZenveVik.Management.Common.DeviceTypes
{
    [DataContract]
    public class BoolDeviceVariable : AbstractDeviceVariable
    {
        [Newtonsoft.Json.JsonProperty(Order = 10)]
        [DataMember]
        public bool DefaultValue { get; set; }
        [Newtonsoft.Json.JsonProperty(Order = 2)]
        [DataMember]
        public override DeviceVariableDataType DataType
        {
            get { return DeviceVariableDataType.Bool; }
            protected set { }
        }
        public override string StringDefaultValue
        {
            get { return DefaultValue.ToString(); }
        }
        /// <summary>
        /// Getter-only override: any value assigned through the inherited setter, including by
        /// DoClone, is stored but never read back.
        /// </summary>
        public override bool Required
        {
            get { return true; }
        }

        public BoolDeviceVariable()
        {
            DefaultValue = false;
        }

        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            var m = obj as BoolDeviceVariable;
            if (m == null) return false;

            // string.Compare returns 0 for two nulls, so unset text fields still match, while a
            // null and an empty string do not.
            return (m.ID == ID &&
                    string.Compare(m.VariableName, VariableName) == 0 &&
                    string.Compare(m.VariableDisplayName, VariableDisplayName) == 0 &&
                    string.Compare(m.Description, Description) == 0 &&
                    m.Required == Required &&
                    m.Editable == Editable &&
                    m.SortOrder == SortOrder &&
                    m.ShowInGrid == ShowInGrid &&
                    m.DefaultValue == DefaultValue);
        }

        public override int GetHashCode()
        {
            // Null and empty strings both hash to 0, keeping hashes equal wherever Equals holds.
            return (ID.GetHashCode() ^
                    (!string.IsNullOrEmpty(VariableName) ? VariableName.GetHashCode() : 0) ^
                    (!string.IsNullOrEmpty(VariableDisplayName) ? VariableDisplayName.GetHashCode() : 0) ^
                    (!string.IsNullOrEmpty(Description) ? Description.GetHashCode() : 0) ^
                    Required.GetHashCode() ^
                    Editable.GetHashCode() ^
                    SortOrder.GetHashCode() ^
                    ShowInGrid.GetHashCode() ^
                    DefaultValue.GetHashCode());
        }

        public override bool ValidateStringValue(string value, out string valueFormed)
        {
            valueFormed = string.Empty;
            bool boolValue;
            // bool.TryParse ignores case and surrounding whitespace, so " TRUE " yields true and
            // valueFormed "True"; anything else, including null, leaves valueFormed empty and
            // returns false.
            var parsed = bool.TryParse(value, out boolValue);
            if (parsed)
            {
                valueFormed = boolValue.ToString();
            }
            return parsed;
        }

        protected override object DoClone()
        {
            // Strings are immutable, so sharing them keeps the copy independent of the source.
            return new BoolDeviceVariable()
            {
                ID = ID,
                VariableName = VariableName,
                VariableDisplayName = VariableDisplayName,
                Description = Description,
                Required = Required,
                Editable = Editable,
                SortOrder = SortOrder,
                ShowInGrid = ShowInGrid,
                DefaultValue = DefaultValue
            };
        }

    }
}
