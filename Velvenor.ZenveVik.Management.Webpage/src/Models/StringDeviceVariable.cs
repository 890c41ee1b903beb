/*
 * Converts a free-text device variable between the web page model and the service object, and
 * checks values typed for it. The two converters copy the same ten fields both ways. Only
 * ConvertFromServiceObject sets Guid, so it is never sent back. ValidateStringValue runs its
 * checks in a fixed order: empty and optional, empty and required, longer than 4000 characters,
 * then the pattern when one is set. It writes valueFormed only when it accepts a non-empty value.
 */
using System.ComponentModel.DataAnnotations;
using System.Text.RegularExpressions;
using System.Web.Mvc;
using Velvenor.ZenveVik.Management.Lang;
using Velvenor.ZenveVik.Management.Lang.Resources;

namespace Velvenor.ZenveVik.Management.Webpage.Models
{
    /// <summary>
    /// A device variable holding free text, checked against an optional regular expression pattern.
    /// </summary>
    public class StringDeviceVariable : AbstractDeviceVariable
    {
        public StringDeviceVariable()
            : base()
        {
        }

        /// <summary>
        /// AllowHtml lets MVC request validation accept characters such as &lt; in a pattern. The
        /// 2000 limit caps the pattern text, not the values it checks.
        /// </summary>
        [StringLength(2000, ErrorMessageResourceName = "MAX_LENGTH", ErrorMessageResourceType = typeof(ValidationStrings))]
        [LocalizedDisplayName("VALIDATION_PATTERN", NameResourceType = typeof(NameStrings))]
        [AllowHtml]
        public string ValidationPattern { get; set; }

        /// <summary>
        /// The 4000 limit matches the length check in ValidateStringValue.
        /// </summary>
        [StringLength(4000, ErrorMessageResourceName = "MAX_LENGTH", ErrorMessageResourceType = typeof(ValidationStrings))]
        [LocalizedDisplayName("DEFAULT_VALUE", NameResourceType = typeof(NameStrings))]
        [AllowHtml]
        public string DefaultValue { get; set; }

        /// <summary>
        /// Reports String whatever the pattern or default holds.
        /// </summary>
        public override DeviceVariableDataType DataType
        {
            get { return DeviceVariableDataType.String; }
        }

        /// <summary>
        /// A null argument throws rather than giving back an empty model.
        /// </summary>
        public static StringDeviceVariable ConvertFromServiceObject(Common.DeviceTypes.StringDeviceVariable serviceStringDeviceVariable)
        {
            if (serviceStringDeviceVariable == null)
            { 
                throw new System.ArgumentNullException("serviceStringDeviceVariable"); 
            }

            // Each call makes a fresh Guid, so converting the same service object twice gives two
            // models with different Guid values.
            return new StringDeviceVariable()
            {
                ID = serviceStringDeviceVariable.ID,
                VariableName = serviceStringDeviceVariable.VariableName,
                VariableDisplayName = serviceStringDeviceVariable.VariableDisplayName,
                Description = serviceStringDeviceVariable.Description,
                Required = serviceStringDeviceVariable.Required,
                Editable = serviceStringDeviceVariable.Editable,
                ShowInGrid = serviceStringDeviceVariable.ShowInGrid,
                SortOrder = serviceStringDeviceVariable.SortOrder,
                ValidationPattern = serviceStringDeviceVariable.ValidationPattern,
                DefaultValue = serviceStringDeviceVariable.DefaultValue,
                Guid = System.Guid.NewGuid()
            };
        }

        /// <summary>
        /// Guid is not copied, so the service object carries only the definition fields.
        /// </summary>
        public static Common.DeviceTypes.StringDeviceVariable ConvertToServiceObject(StringDeviceVariable stringDeviceVariable)
        {
            if (stringDeviceVariable == null)
            {
                throw new System.ArgumentNullException("stringDeviceVariable");
            }

            return new Common.DeviceTypes.StringDeviceVariable()
            {
                ID = stringDeviceVariable.ID,
                VariableName = stringDeviceVariable.VariableName,
                VariableDisplayName = stringDeviceVariable.VariableDisplayName,
                Description = stringDeviceVariable.Description,
                Required = stringDeviceVariable.Required,
                Editable = stringDeviceVariable.Editable,
                ShowInGrid = stringDeviceVariable.ShowInGrid,
                SortOrder = stringDeviceVariable.SortOrder,
                ValidationPattern = stringDeviceVariable.ValidationPattern,
                DefaultValue = stringDeviceVariable.DefaultValue,
            };
        }

        /// <summary>
        /// valueFormed is empty unless the value is accepted, apart from the optional empty case
        /// which returns true with an empty result.
        /// </summary>
        public override bool ValidateStringValue(string value, out string valueFormed)
        {
            // An out parameter must be set on every return path. Each rejection relies on it
            // staying empty.
            valueFormed = string.Empty;

            // An empty value is accepted only when not required; a required empty value is
            // rejected.
            if (!this.Required && string.IsNullOrEmpty(value))
            { 
                return true; 
            }

            if (string.IsNullOrEmpty(value))
            {
                return false;
            }

            // A value of 4001 characters fails here, while one of exactly 4000 goes on to the
            // pattern check.
            if (!string.IsNullOrEmpty(value) && value.Length > 4000)
            {
                return false;
            }

            if (!string.IsNullOrEmpty(value) && !string.IsNullOrEmpty(this.ValidationPattern))
            {
                // Regex.IsMatch finds a match anywhere unless the pattern is anchored, and an
                // invalid pattern throws ArgumentException.
                bool valid = Regex.IsMatch(value, this.ValidationPattern);
                // With pattern \d+, "abc1" matches and is returned unchanged. "abc" leaves
                // valueFormed empty and returns false.
                if (valid)
                {
                    valueFormed = value;
                }

                return valid;
            }

            // Reached only when no pattern is set, so any non-empty value up to 4000 characters is
            // accepted exactly as typed.
            valueFormed = value;
            return true;
        }
    }
}
