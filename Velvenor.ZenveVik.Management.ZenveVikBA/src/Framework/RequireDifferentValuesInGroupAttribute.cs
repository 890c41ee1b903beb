/*
 * Validates a group of properties that carry this attribute with the same group name. The group
 * passes when at least one of its properties holds a value that is neither null nor equal to the
 * disallowed value. On failure, the error is reported against every property in the group.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Reflection;

namespace Velvenor.ZenveVik.Management.ZenveVikBA.Framework
{
    [AttributeUsage(AttributeTargets.Property)]
    public class RequireDifferentValuesInGroupAttribute : ValidationAttribute
    {
        public RequireDifferentValuesInGroupAttribute(string groupName, object notAllowedValue)
        {
            GroupName = groupName;
            NotAllowedValue = notAllowedValue;
        }

        public string GroupName { get; private set; }

        public object NotAllowedValue { get; private set; }

        /// <summary>
        /// The passed value is ignored, and each group member is read from the validated instance,
        /// so every tagged property repeats the same group check. For example, with NotAllowedValue
        /// 0, the values 0 and null fail, while 0 and 5 pass.
        /// </summary>
        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            var groupProperties = GetGroupProperties(validationContext.ObjectType);

            foreach (var groupProperty in groupProperties)
            {
                var attributeValue = groupProperty.GetValue(validationContext.ObjectInstance, null);
                if (attributeValue != null && !attributeValue.Equals(NotAllowedValue))
                {
                    return null;
                }
            }

            // Reached when no member qualifies, including when the group is empty.
            return new ValidationResult(FormatErrorMessage(validationContext.DisplayName), groupProperties.Select(p => p.Name).ToList());
        }

        /// <summary>
        /// Tagged properties of the runtime type are matched by group name only, so each member's
        /// own NotAllowedValue is not compared here.
        /// </summary>
        private IEnumerable<PropertyInfo> GetGroupProperties(Type type)
        {
            return type.GetProperties()
                .Select(property => new { property, attributes = property.GetCustomAttributes(typeof(RequireDifferentValuesInGroupAttribute), false).OfType<RequireDifferentValuesInGroupAttribute>() })
                    .Where(e => e.attributes.Count() > 0)
                    .SelectMany(e => e.attributes, (e, attribute) => new { e, attribute })
                    .Where(e => e.attribute.GroupName == GroupName)
                    .Select(e => e.e.property);
        }
    }
}
