/*
 * Base shape for a typed device variable: the serialized naming, display and ordering fields
 * shared by every kind, plus validation and cloning hooks that each subclass fills in. Validate
 * first checks that a required variable has a non-empty string default, then appends whatever the
 * subclass's DoValidate returns. Clone hands off to the subclass's DoClone. The KnownType list
 * lets the data contract serializer round-trip the three listed subclasses through a base-typed
 * member.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Runtime.Serialization;

using Velvenor.ZenveVik.Management.Lang.Resources;

namespace Velvenor.ZenveVik.Management.Common.DeviceTypes
{
    [DataContract]
    [KnownType(typeof(StringDeviceVariable))]
    [KnownType(typeof(BoolDeviceVariable))]
    [KnownType(typeof(EnumDeviceVariable))]
    public abstract class AbstractDeviceVariable : ICloneable, IValidatableObject
    {
        [Newtonsoft.Json.JsonProperty(Order = 1)]
        [DataMember]
        public int ID { get; set; }

        #region variable properties

        [Required(ErrorMessageResourceName = "REQUIRED", ErrorMessageResourceType = typeof(ValidationStrings))]
        [RegularExpression(@"[A-Za-z]([A-Za-z0-9_]|-){0,254}", ErrorMessageResourceName = "VARIABLE_NAME", ErrorMessageResourceType = typeof(ValidationStrings))]
        [Newtonsoft.Json.JsonProperty(Order = 3)]
        [DataMember]
        public string VariableName { get; set; }

        [Required(ErrorMessageResourceName = "REQUIRED", ErrorMessageResourceType = typeof(ValidationStrings))]
        [StringLength(255, ErrorMessageResourceName = "MAX_LENGTH", ErrorMessageResourceType = typeof(ValidationStrings))]
        [Newtonsoft.Json.JsonProperty(Order = 4)]
        [DataMember]
        public string VariableDisplayName { get; set; }

        [StringLength(4000, ErrorMessageResourceName = "MAX_LENGTH", ErrorMessageResourceType = typeof(ValidationStrings))]
        [Newtonsoft.Json.JsonProperty(Order = 5)]
        [DataMember]
        public string Description { get; set; }

        /// <summary>
        /// Fixed by the subclass; the setter only lets the data contract serializer read it back,
        /// and ignores the value.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(Order = 2)]
        [DataMember]
        public abstract DeviceVariableDataType DataType { get; protected set; }

        [Newtonsoft.Json.JsonProperty(Order = 6)]
        [DataMember]
        public virtual bool Required { get; set; }

        [Newtonsoft.Json.JsonProperty(Order = 7)]
        [DataMember]
        public bool Editable { get; set; }

        [Newtonsoft.Json.JsonProperty(Order = 8)]
        [DataMember]
        public int? SortOrder { get; set; }

        [Newtonsoft.Json.JsonProperty(Order = 9)]
        [DataMember]
        public bool ShowInGrid { get; set; }

        /// <summary>
        /// Textual form of the subclass's default, which Validate reads to decide whether a
        /// required variable has a default.
        /// </summary>
        public abstract string StringDefaultValue { get; }

        #endregion

        /// <summary>
        /// Returns whether value is acceptable for this type and gives its normalized text in
        /// valueFormed.
        /// </summary>
        public abstract bool ValidateStringValue(string value, out string valueFormed);

        protected abstract object DoClone();

        public object Clone()
        {
            return DoClone();
        }

        public IEnumerable<ValidationResult> Validate(ValidationContext validationContext)
        {
            var results = new List<ValidationResult>();

            // Only an empty or null rendered default counts as missing, and an optional variable
            // passes this check regardless of its default.
            if (Required && string.IsNullOrEmpty(StringDefaultValue))
                results.Add(new ValidationResult("default value required"));

            var fromDo = DoValidate();
            if (fromDo.Count() > 0)
                results.AddRange(fromDo);

            return results;
        }

        protected virtual IEnumerable<ValidationResult> DoValidate()
        { return new List<ValidationResult>(); }

        protected AbstractDeviceVariable()
        {
            // Variables are editable unless a caller turns this off.
            Editable = true;
        }

    }
}
