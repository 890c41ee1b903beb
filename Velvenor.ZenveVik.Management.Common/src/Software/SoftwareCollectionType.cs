/*
 * Serializable definition of a software collection type: a label, install and uninstall collection
 * regexes, and the correlation keys that must be named groups in both patterns. Data annotations
 * require each field and cap its length. Validate adds the checks that span fields: both patterns
 * must compile, the keys must be present and unique, and every key must appear as a group name in
 * each compiled pattern. Failures are collected rather than thrown, so one call reports all of
 * them at once.
 */
using Velvenor.ZenveVik.Management.Lang.Resources;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Runtime.Serialization;
using System.Text.RegularExpressions;

namespace Velvenor.ZenveVik.Management.Common.Software
{
    [DataContract]
    public class SoftwareCollectionType : IValidatableObject
    {
        public SoftwareCollectionType()
        {
        }

        [DataMember]
        public int ID { get; set; }

        [DataMember]
        public MemberType MemberType { get; set; }

        [Required(ErrorMessageResourceType = typeof(ValidationStrings), ErrorMessageResourceName = "REQUIRED")]
        [StringLength(255, ErrorMessageResourceType = typeof(ValidationStrings), ErrorMessageResourceName = "MAX_LENGTH")]
        [DataMember]
        public string SoftwareLabel { get; set; }

        [Required(ErrorMessageResourceType = typeof(ValidationStrings), ErrorMessageResourceName = "REQUIRED")]
        [StringLength(2000, ErrorMessageResourceType = typeof(ValidationStrings), ErrorMessageResourceName = "MAX_LENGTH")]
        [DataMember]
        public string RegexInstallCollection { get; set; }

        [Required(ErrorMessageResourceType = typeof(ValidationStrings), ErrorMessageResourceName = "REQUIRED")]
        [StringLength(2000, ErrorMessageResourceType = typeof(ValidationStrings), ErrorMessageResourceName = "MAX_LENGTH")]
        [DataMember]
        public string RegexUninstallCollection { get; set; }

        [Required(ErrorMessageResourceType = typeof(ValidationStrings), ErrorMessageResourceName = "REQUIRED")]
        [DataMember]
        public IEnumerable<string> CorrelationKeys { get; set; }

        /// <summary>
        /// Runs all the checks and returns every failure it finds; an empty list means the type is
        /// valid. The group checks for a regex are skipped when that regex did not compile, so a
        /// bad pattern yields only its compile error.
        /// </summary>
        public IEnumerable<ValidationResult> Validate(ValidationContext validationContext)
        {
            var validationResults = new List<ValidationResult>();

            // Try making Regexes
            Regex regexInstall = null;
            try
            {
                // IgnoreCase affects only matching; the group names are compared with the keys
                // further down through a case-insensitive comparer.
                regexInstall = new Regex(RegexInstallCollection, RegexOptions.IgnoreCase);
            }
            catch
            {
                // Any exception from the Regex constructor, such as one for a malformed pattern,
                // becomes this single validation message.
                validationResults.Add(new ValidationResult(string.Format("RegexInstallCollection is not a valid regular expression")));
            }

            Regex regexUninstall = null;
            try
            {
                regexUninstall = new Regex(RegexUninstallCollection, RegexOptions.IgnoreCase);
            }
            catch
            {
                validationResults.Add(new ValidationResult(string.Format("RegexUninstallCollection is not a valid regular expression")));
            }

            // Is CorrelationKeys empty?
            if (CorrelationKeys.Count() == 0)
            {
                var validationResult = new ValidationResult("At least one CorrelationKey required");
                validationResults.Add(validationResult);
            }

            // Are the unique?
            var uniqueCorrelationKeys = CorrelationKeys.Distinct(StringComparer.InvariantCultureIgnoreCase);
            if (uniqueCorrelationKeys.Count() < CorrelationKeys.Count())
            {
                var validationResult = new ValidationResult("CorrelationKeys not unique");
                validationResults.Add(validationResult);
            }

            if (regexInstall != null)
            {
                // GetGroupNames returns the numbered groups as strings ("0", "1", ...) together
                // with the named groups.
                string[] groupNames = regexInstall.GetGroupNames();

                // Do we have at least on group?
                if (groupNames.Length == 0)
                {
                    var validationResult = new ValidationResult("At least one GroupName required");
                    validationResults.Add(validationResult);
                }

                // Does CorrelationKey match one or more groups names in RegexInstallCollection?
                if (CorrelationKeys.Intersect(groupNames, StringComparer.InvariantCultureIgnoreCase).Count() != uniqueCorrelationKeys.Count()) // Intersect matches against unique values
                {
                    var validationResult = new ValidationResult("CorrelationKeys not found in RegexInstallCollection");
                    validationResults.Add(validationResult);
                }
            }

            if (regexUninstall != null)
            {
                string[] groupNames = regexUninstall.GetGroupNames();

                // Do we have at least on group?
                if (groupNames.Length == 0)
                {
                    var validationResult = new ValidationResult("At least one GroupName required");
                    validationResults.Add(validationResult);
                }

                // Does CorrelationKey match one or more groups names in RegexUninstallCollection?
                if (CorrelationKeys.Intersect(groupNames, StringComparer.InvariantCultureIgnoreCase).Count() != uniqueCorrelationKeys.Count()) // Intersect matches against unique values
                {
                    var validationResult = new ValidationResult("CorrelationKeys not found in RegexUninstallCollection");
                    validationResults.Add(validationResult);
                }
            }

            return validationResults;
        }
    }
}
