/*
 * Adds the name of the variable whose value the pattern is matched against.
 */
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;
using Velvenor.ZenveVik.Management.Lang.Resources;

namespace Velvenor.ZenveVik.Management.Common.Permissions
{
    /// <summary>
    /// The value a device holds for the named variable matches the pattern.
    /// </summary>
    [DataContract]
    public class DeviceVariableCondition : AbstractCondition
    {
        public DeviceVariableCondition()
            : base(ConditionType.DeviceVariableCondition)
        {
        }

        /// <summary>
        /// Required rejects null or empty; the regex must match the whole string and allows a
        /// letter, then up to 254 letters, digits, underscores or hyphens, so 'Site_1' passes and
        /// '1Site' fails.
        /// </summary>
        [Required(ErrorMessageResourceName = "REQUIRED", ErrorMessageResourceType = typeof(ValidationStrings))]
        [RegularExpression(@"[A-Za-z]([A-Za-z0-9_]|-){0,254}", ErrorMessageResourceName = "VARIABLE_NAME", ErrorMessageResourceType = typeof(ValidationStrings))]
        [DataMember]
        public string VariableName { get; set; }
    }
}
