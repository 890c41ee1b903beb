/*
 * Checks that at least one property in a named group on a model has a non-empty value, both on the
 * server and through a client validation rule. Both paths call GetGroupProperties, which uses
 * reflection on the model type to find every property whose attribute has the same GroupName. The
 * server check reads those properties' values from the model instance. The client rule sends their
 * names as a comma-separated list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Reflection;
using System.Web.Mvc;

namespace Velvenor.ZenveVik.Management.Lang
{
    /// <summary>
    /// 群組欄位至少有一個欄位不可為空的驗證 Attribute
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class RequireAtLeastOneOfGroupAttribute : ValidationAttribute, IClientValidatable
    {
        public RequireAtLeastOneOfGroupAttribute(string groupName)
            : base()
        {
            GroupName = groupName;
        }

        /// <summary>
        /// 群組名稱
        /// </summary>
        public string GroupName
        {
            get;
            private set;
        }

        /// <summary>
        /// 取得群組內所有的欄位資訊
        /// </summary>
        /// <param name="type">群組欄位</param>
        /// <returns></returns>
        private IEnumerable<PropertyInfo> GetGroupProperties(Type type)
        {
            // Returns the public properties with at least one attribute of this type whose
            // GroupName equals this one, compared case-sensitively.
            return
                type.GetProperties()
                    .Select(property =>
                        new { property, attributes = property.GetCustomAttributes(typeof(RequireAtLeastOneOfGroupAttribute), false).OfType<RequireAtLeastOneOfGroupAttribute>() })
                    .Where(p => p.attributes.Count() > 0)
                    .SelectMany(p => p.attributes, (p, attribute) => new { p, attribute })
                    .Where(p => p.attribute.GroupName == GroupName)
                    .Select(p => p.p.property);
        }

        /// <summary>
        /// 檢查群組中至少須有一個欄位不為空
        /// </summary>
        /// <param name="value">欄位值</param>
        /// <param name="validationContext">欄位 Metadata</param>
        /// <returns>驗證結果</returns>
        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            // The incoming value is not used; every property in the group is read from the whole
            // model instead.
            foreach (var property in GetGroupProperties(validationContext.ObjectType))
            {
                var propertyValue = property.GetValue(validationContext.ObjectInstance, null);

                // A value counts as filled when its ToString() is not empty, so whitespace passes.
                // For example, Phone null and Email "" fail, but Email "a" passes.
                if (propertyValue != null && !String.IsNullOrEmpty(propertyValue.ToString()))
                {
                    // A null result means the value is valid.
                    return null;
                }
            }

            // Each property that carries the attribute reports this error under its own display
            // name.
            return new ValidationResult(FormatErrorMessage(validationContext.DisplayName));
        }

        /// <summary>
        /// 因為ASP.NET MVC中的客戶端驗證機制只支援部分驗證規則，
        /// 所以要使用客戶端驗證功能的話需要透過實作 GetClientValidationRules 來解析 Attribute 內容
        /// </summary>
        /// <param name="metadata">欄位 Metadata</param>
        /// <param name="context">Controller 及 Model 等 Context</param>
        /// <returns>驗證格式</returns>
        public IEnumerable<ModelClientValidationRule> GetClientValidationRules(
            ModelMetadata metadata,
            ControllerContext context)
        {
            var propertyNames = GetGroupProperties(metadata.ContainerType).Select(p => p.Name);
            var rule = new ModelClientValidationRule
            {
                ErrorMessage = FormatErrorMessage(metadata.DisplayName),
                ValidationType = string.Format("group", GroupName.ToLower())
            };

            // For example, this gives "Phone,Email" for the client adapter.
            rule.ValidationParameters["propertynames"] = string.Join(",", propertyNames);
            yield return rule;
        }
    }
}
