/*
 * Represents one named entry of an enumeration with a display name, a sort position and an
 * assignment count. Equality, hashing and Clone each cover all five fields.
 */
using Newtonsoft.Json;
using System;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace Velvenor.ZenveVik.Management.Common.DeviceTypes
{
    [DataContract]
    public class EnumValue: ICloneable
    {
        public EnumValue()
        { 
        }

        [DataMember]
        public Int32 ID { get; set; }

        /// <summary>
        /// Both names are required and capped at 255 characters. EnumDataType.Validate enforces
        /// their uniqueness within a list without regard to case.
        /// </summary>
        [Required(ErrorMessageResourceName = "REQUIRED", ErrorMessageResourceType = typeof(Lang.Resources.ValidationStrings))]
        [StringLength(255, ErrorMessageResourceName = "MAX_LENGTH", ErrorMessageResourceType = typeof(Lang.Resources.ValidationStrings))]
        [DataMember]
        public String ValueName { get; set; }

        [Required(ErrorMessageResourceName = "REQUIRED", ErrorMessageResourceType = typeof(Lang.Resources.ValidationStrings))]
        [StringLength(255, ErrorMessageResourceName = "MAX_LENGTH", ErrorMessageResourceType = typeof(Lang.Resources.ValidationStrings))]
        [DataMember]
        public String ValueDisplayName { get; set; }

        [DataMember]
        public Int32 SortOrder { get; set; }

        /// <summary>
        /// JsonIgnore keeps the count out of Json.NET output, while DataMember keeps it in
        /// data-contract serialization. Because Equals compares this count, EnumDeviceVariable's
        /// default check fails when the counts differ.
        /// </summary>
        [JsonIgnore]
        [DataMember]
        public Int32 NumAssignments { get; set; }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            EnumValue enumValue = obj as EnumValue;
            if (enumValue == null)
            {
                return false;
            }

            // String.Compare is case-sensitive, so "Red" and "red" are different values here even
            // though the list-level uniqueness check treats them as the same.
            return
                enumValue.ID == this.ID
                && String.Compare(enumValue.ValueName, this.ValueName) == 0
                && String.Compare(enumValue.ValueDisplayName, this.ValueDisplayName) == 0
                && enumValue.SortOrder == this.SortOrder
                && enumValue.NumAssignments == this.NumAssignments;
        }

        public override int GetHashCode()
        {
            // The hash XORs the fields together, with null or empty names contributing 0 and
            // NumAssignments mixed in as its raw integer.
            return this.ID.GetHashCode()
                ^ (!String.IsNullOrEmpty(this.ValueName) ? this.ValueName.GetHashCode() : 0)
                ^ (!String.IsNullOrEmpty(this.ValueDisplayName) ? this.ValueDisplayName.GetHashCode() : 0)
                ^ this.SortOrder.GetHashCode()
                ^ this.NumAssignments;
        }
        
        public object Clone()
        {
            // Strings are immutable, so this field-by-field copy is fully independent of the
            // original.
            var clone = new EnumValue
            {
                ID = this.ID,
                ValueName = this.ValueName,
                ValueDisplayName = this.ValueDisplayName,
                SortOrder = this.SortOrder,
                NumAssignments = this.NumAssignments
            };

            return clone;
        }
    }
}
