/*
 * Checks that at least one bool property in a named group is true, both on the server and by
 * sending a rule to client-side validation. Each member of a group carries this attribute with the
 * same group name. The server check and the client rule both find the members through
 * GetGroupProperties, so every member of a group gets the same outcome and the same list of names.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Web.Mvc;
using System.Linq;
using System.Reflection;

namespace Velvenor.ZenveVik.Management.Lang
{
    [AttributeUsage(AttributeTargets.Property)]
    public class CheckAtLeastOneOfGroupAttribute : ValidationAttribute, IClientValidatable
    {
        public CheckAtLeastOneOfGroupAttribute(string groupName)
        {
            this.GroupName = groupName;
        }

        public string GroupName { get; private set; }

        /// <summary>
        /// Sends one rule per property. For group "Colors" with members Red and Blue, the type is
        /// "checkboxgroupcolors" and propertynames is "Red,Blue".
        /// </summary>
        public IEnumerable<ModelClientValidationRule> GetClientValidationRules(
            ModelMetadata metadata, ControllerContext context)
        {
            IEnumerable<string> otherProperties =
                  GetGroupProperties(metadata.ContainerType).Select(p => p.Name);

            var rule = new ModelClientValidationRule
            {
                ErrorMessage = FormatErrorMessage(metadata.DisplayName),
                ValidationType = string.Format("checkboxgroup{0}", GroupName.ToLower()),
            };
            rule.ValidationParameters["propertynames"] =
                    string.Join(",", otherProperties);

            yield return rule;
        }
        /// <summary>
        /// The value passed in is ignored. The whole instance is scanned, and the first true member
        /// ends the check.
        /// </summary>
        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            foreach (var property in GetGroupProperties(validationContext.ObjectType))
            {
                // This cast cannot fail, because GetGroupProperties returns only properties of
                // type bool.
                if ((bool)property.GetValue(validationContext.ObjectInstance, null))
                {
                    return null;
                }
            }

            // This is reached when every member is false, or when the type has no members in this
            // group at all.
            return new ValidationResult(
                FormatErrorMessage(validationContext.DisplayName));
        }

        /// <summary>
        /// Returns the public bool properties of the type whose attribute has exactly this
        /// GroupName, compared case-sensitively. The query is lazy and runs again on each
        /// enumeration.
        /// </summary>
        private IEnumerable<PropertyInfo> GetGroupProperties(Type type)
        {
            IEnumerable<PropertyInfo> properties =
            type.GetProperties()
                .Where(property => property.PropertyType == typeof(bool))
                .Select(property => new
                {
                    property,
                    attributes = property.GetCustomAttributes(
                                  typeof(CheckAtLeastOneOfGroupAttribute), false)
                                 .OfType<CheckAtLeastOneOfGroupAttribute>()
                })
                .Where(p => p.attributes.Count() > 0)
                .SelectMany(p => p.attributes, (p, attribute) => new { p, attribute })
                .Where(p => p.attribute.GroupName == GroupName)
                .Select(p => p.p.property);

            return properties;
        }
    }
}
