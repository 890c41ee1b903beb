using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Runtime.Serialization;
using System.Text.RegularExpressions;
using Velvenor.ZenveVik.Management.Common.Users;
using Velvenor.ZenveVik.Management.Lang.Resources;

namespace Velvenor.ZenveVik.Management.Common.Devices
{
    /// <summary>
    /// A managed device with the values of its device type's variables and its primary users.
    /// </summary>
    [DataContract]
    public class Device : IValidatableObject, ICloneable
    {
        /// <summary>
        /// The collections start empty so that Validate and Clone can enumerate them on a new
        /// instance.
        /// </summary>
        public Device()
        {
            this.DeviceVariableAssignments = new List<DeviceVariableAssignment>();
            this.PrimaryUsers = new List<UserInfo>();
        }

        [DataMember]
        public int ID { get; set; }

        [Required(ErrorMessageResourceName = "REQUIRED", ErrorMessageResourceType = typeof(ValidationStrings))]
        [StringLength(255, ErrorMessageResourceName = "MAX_LENGTH", ErrorMessageResourceType = typeof(ValidationStrings))]
        [DataMember]
        public string Name { get; set; }

        [StringLength(255, ErrorMessageResourceName = "MAX_LENGTH", ErrorMessageResourceType = typeof(ValidationStrings))]
        [DataMember]
        public string MacAddress { get; set; }

        [DataMember]
        public Guid? SMBiosGuid { get; set; }

        /// <summary>
        /// SMBiosGuid as text. An empty or unreadable text sets no GUID.
        /// </summary>
        public string SMBiosGuidString
        {
            get
            {
                return SMBiosGuid.HasValue ? SMBiosGuid.Value.ToString() : null;
            }
            set
            {
                Guid guid;
                SMBiosGuid = Guid.TryParse(value, out guid) ? guid : (Guid?)null;
            }
        }

        [DataMember]
        public DateTime CreationTime { get; set; }

        [DataMember]
        public int DeviceTypeID { get; set; }

        /// <summary>
        /// The device type's pattern for device names; empty means any name.
        /// </summary>
        [DataMember]
        public string DeviceNameValidationPattern { get; set; }

        [DataMember]
        public ICollection<DeviceVariableAssignment> DeviceVariableAssignments { get; set; }

        [DataMember]
        public ICollection<UserInfo> PrimaryUsers { get; set; }

        /// <summary>
        /// Checks the name against the device type's pattern and every value against its variable.
        /// </summary>
        public IEnumerable<ValidationResult> Validate(ValidationContext validationContext)
        {
            List<ValidationResult> result = new List<ValidationResult>();

            if (!String.IsNullOrEmpty(this.Name) && !String.IsNullOrEmpty(this.DeviceNameValidationPattern)
                && this.DeviceNameValidationPattern.IsValidRegexPattern() && !Regex.IsMatch(this.Name, this.DeviceNameValidationPattern))
            {
                result.Add(new ValidationResult(String.Format("'{0}' does not match the device name pattern '{1}'.", this.Name, this.DeviceNameValidationPattern)));
            }

            if (this.DeviceVariableAssignments != null)
            {
                foreach (var assignment in this.DeviceVariableAssignments.Where(x => x.DeviceVariable != null))
                {
                    string valueFormed;
                    if (!assignment.ValidateValue(assignment.Value, out valueFormed))
                    {
                        result.Add(new ValidationResult(String.Format("'{0}' is not a valid value for '{1}'.", assignment.Value, assignment.DeviceVariable.VariableName)));
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Deep copy of the assignments; the primary users are copied as a new list.
        /// </summary>
        public object Clone()
        {
            return new Device
            {
                ID = this.ID,
                Name = this.Name,
                MacAddress = this.MacAddress,
                SMBiosGuid = this.SMBiosGuid,
                CreationTime = this.CreationTime,
                DeviceTypeID = this.DeviceTypeID,
                DeviceNameValidationPattern = this.DeviceNameValidationPattern,
                DeviceVariableAssignments = this.DeviceVariableAssignments == null ? null : this.DeviceVariableAssignments.Select(x => (DeviceVariableAssignment)x.Clone()).ToList(),
                PrimaryUsers = this.PrimaryUsers == null ? null : this.PrimaryUsers.ToList()
            };
        }
    }
}
