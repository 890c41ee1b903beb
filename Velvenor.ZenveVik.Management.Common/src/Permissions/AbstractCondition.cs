using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;
using Velvenor.ZenveVik.Management.Lang.Resources;

namespace Velvenor.ZenveVik.Management.Common.Permissions
{
    /// <summary>
    /// A condition a device must meet to belong to a device group. The pattern is a regular
    /// expression matched without regard to case. DataContractSerializer only resolves the
    /// subclasses listed here when reading through a base reference.
    /// </summary>
    [DataContract]
    [KnownType(typeof(DeviceVariableCondition))]
    [KnownType(typeof(DeviceNameCondition))]
    [KnownType(typeof(DeviceTypeNameCondition))]
    public abstract class AbstractCondition : IValidatableObject
    {
        protected AbstractCondition(ConditionType type)
        {
            Type = type;
        }

        [DataMember]
        public int ID { get; set; }

        [DataMember]
        public ConditionType Type { get; protected set; }

        [Required(ErrorMessageResourceName = "REQUIRED", ErrorMessageResourceType = typeof(ValidationStrings))]
        [StringLength(2000, ErrorMessageResourceName = "MAX_LENGTH", ErrorMessageResourceType = typeof(ValidationStrings))]
        [DataMember]
        public string Pattern { get; set; }

        public IEnumerable<ValidationResult> Validate(ValidationContext validationContext)
        {
            List<ValidationResult> result = new List<ValidationResult>();

            if (!String.IsNullOrEmpty(this.Pattern) && !this.Pattern.IsValidRegexPattern())
            {
                result.Add(new ValidationResult(String.Format("'{0}' is not a valid pattern.", this.Pattern)));
            }

            return result;
        }
    }
}
