/*
 * Defines a serializable device type that owns its variables, actions and events and checks them
 * as one unit. Validate gathers several results into a single list: the type's own pattern check,
 * each child's Validate results, and name-uniqueness checks across the variables. Equals compares
 * the scalar fields and the three collections in order. Clone copies the scalars and clones each
 * child into new lists, so the copy can be edited without touching the original's children.
 */
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Runtime.Serialization;
using System.Collections.Generic;
using System;

using Velvenor.ZenveVik.Management.Common.DeviceActions;

namespace Velvenor.ZenveVik.Management.Common.DeviceTypes
{
    [DataContract]
    public class DeviceType : IValidatableObject, ICloneable
    {
        /// <summary>
        /// The constructor starts every collection empty so that Validate and Clone can enumerate a
        /// new instance without null checks; DeviceEvents begins as a HashSet.
        /// </summary>
        public DeviceType() 
        {
            this.DeviceVariables = new List<AbstractDeviceVariable>();
            this.DeviceActions = new List<DeviceAction>();
            this.DeviceEvents = new HashSet<DeviceEvent>();
        }

        [DataMember]
        public Int32 ID { get; set; }

        [Required(ErrorMessageResourceName = "REQUIRED", ErrorMessageResourceType = typeof(Lang.Resources.ValidationStrings))]
        [StringLength(255, ErrorMessageResourceName = "MAX_LENGTH", ErrorMessageResourceType = typeof(Lang.Resources.ValidationStrings))]
        [DataMember]
        public String Name { get; set; }

        /// <summary>
        /// MinimumLength and the maximum are both 8, so any value that is not exactly eight
        /// characters long fails attribute validation with EXACT_LENGTH.
        /// </summary>
        [Required(ErrorMessageResourceName = "REQUIRED", ErrorMessageResourceType = typeof(Lang.Resources.ValidationStrings))]
        [StringLength(8, MinimumLength=8, ErrorMessageResourceName = "EXACT_LENGTH", ErrorMessageResourceType = typeof(Lang.Resources.ValidationStrings))]
        [DataMember]
        public String CollectionID { get; set; }

        /// <summary>
        /// This is optional, but when it is non-empty Validate also requires it to pass
        /// IsValidRegexPattern.
        /// </summary>
        [StringLength(2000, ErrorMessageResourceName = "MAX_LENGTH", ErrorMessageResourceType = typeof(Lang.Resources.ValidationStrings))]
        [DataMember]
        public String DeviceNameValidationPattern { get; set; }

        [DataMember]
        public List<AbstractDeviceVariable> DeviceVariables { get; set; }

        [DataMember]
        public IEnumerable<DeviceAction> DeviceActions { get; set; }

        [DataMember]
        public ICollection<DeviceEvent> DeviceEvents { get; set; }

        /// <summary>
        /// validationContext is not read. An empty returned list means the type and all its
        /// children passed.
        /// </summary>
        public IEnumerable<ValidationResult> Validate(ValidationContext validationContext)
        {
            List<ValidationResult> result = new List<ValidationResult>();
            
            // A null or empty pattern skips the regex check entirely.
            if (!String.IsNullOrEmpty(this.DeviceNameValidationPattern) && !this.DeviceNameValidationPattern.IsValidRegexPattern())
            {
                result.Add(new ValidationResult(String.Format("'{0}' is not a valid validation pattern.", this.DeviceNameValidationPattern)));
            }

            //Validate Device Variables
            foreach (AbstractDeviceVariable item in this.DeviceVariables)
            {
                // Each variable validates itself, and its messages are appended in list order.
                var resultList = item.Validate();
                if(resultList.Count() > 0)
                {
                    result.AddRange(resultList);
                }
            }

            //Check all device variables have unique variable name
            foreach (var dv in this.DeviceVariables.GroupBy(dv => dv.VariableName, StringComparer.CurrentCultureIgnoreCase).Where(g => g.Count() > 1).Select(dv => dv.Key))
            {
                // Grouping ignores case under the current culture, so "Temp" and "TEMP" form one
                // group. That group yields a single message carrying the first variable's
                // spelling, "Temp", and three clashing variables still give only one message.
                result.Add(new ValidationResult(String.Format("Duplicate Variable Name '{0}'.", dv)));
            }

            //Check all device variables have unique variable display name
            foreach (var dv in this.DeviceVariables.GroupBy(dv => dv.VariableDisplayName, StringComparer.CurrentCultureIgnoreCase).Where(g => g.Count() > 1).Select(dv => dv.Key))
            {
                // Display names are checked independently of variable names, so a variable can
                // pass one check and fail the other.
                result.Add(new ValidationResult(String.Format("Duplicate Variable Display Name '{0}'.", dv)));
            }

            //Device Actions
            foreach (DeviceAction item in this.DeviceActions)
            {
                // Action results follow the variable results, which keeps the message order
                // stable.
                var resultList = item.Validate();
                if (resultList.Count() > 0)
                {
                    result.AddRange(resultList);
                }
            }

            //Device Events
            foreach (DeviceEvent e in this.DeviceEvents)
            {
                var deviceEventValidationResult = e.Validate();
                if (deviceEventValidationResult.Count() > 0)
                {
                    result.AddRange(deviceEventValidationResult);
                }
            }

            // The list is returned even when it is empty.
            return result;
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            DeviceType deviceType = obj as DeviceType;
            if (deviceType == null)
            {
                return false;
            }

            // String.Compare(a, b) is culture-sensitive and case-sensitive, and it treats two
            // nulls as equal. SequenceEqual needs the same elements in the same order, compared
            // with each element's Equals, so reordering variables makes two types unequal.
            return
                deviceType.ID == this.ID
                && String.Compare(deviceType.Name, this.Name) == 0
                && String.Compare(deviceType.CollectionID, this.CollectionID) == 0
                && String.Compare(deviceType.DeviceNameValidationPattern, this.DeviceNameValidationPattern) == 0
                && deviceType.DeviceVariables.SequenceEqual(this.DeviceVariables)
                && deviceType.DeviceActions.SequenceEqual(this.DeviceActions)
                && deviceType.DeviceEvents.SequenceEqual(this.DeviceEvents);
        }

        public override int GetHashCode()
        {
            // Each field is XORed in, and null or empty strings contribute 0.
            return this.ID.GetHashCode()
                ^ (!String.IsNullOrEmpty(this.Name) ? this.Name.GetHashCode() : 0)
                ^ (!String.IsNullOrEmpty(this.CollectionID) ? this.CollectionID.GetHashCode() : 0)
                ^ (!String.IsNullOrEmpty(this.DeviceNameValidationPattern) ? this.DeviceNameValidationPattern.GetHashCode() : 0)
                ^ (this.DeviceVariables != null ? this.DeviceVariables.GetHashCode() : 0)
                ^ (this.DeviceActions != null ? this.DeviceActions.GetHashCode() : 0)
                ^ (this.DeviceEvents != null ? this.DeviceEvents.GetHashCode() : 0);
        }

        public object Clone()
        {
            // Every child is copied through its own Clone, so the copy shares no variable, action
            // or event object with the original. All three collections become new Lists.
            var clone = new DeviceType
            {
               ID = this.ID,
               Name = this.Name,
               CollectionID = this.CollectionID,
               DeviceNameValidationPattern = this.DeviceNameValidationPattern,
               DeviceVariables = this.DeviceVariables.Select(x => (AbstractDeviceVariable)x.Clone()).ToList(),
               DeviceActions = this.DeviceActions.Select(x => (DeviceAction)x.Clone()).ToList(),
               DeviceEvents = this.DeviceEvents.Select(x => (DeviceEvent)x.Clone()).ToList()
            };

            return clone;
        }
    }
}
