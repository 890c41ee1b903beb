using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;
using Velvenor.ZenveVik.Management.Lang.Resources;

namespace Velvenor.ZenveVik.Management.Common.Permissions
{
    /// <summary>
    /// Gives the members of an Active Directory group a role on the devices, users and software
    /// collections of the groups it names, within its staging and software assignment limits.
    /// </summary>
    [DataContract]
    public class Profile : IValidatableObject
    {
        public Profile()
        {
            this.DeviceGroups = new List<DeviceGroupInfo>();
            this.UserGroups = new List<UserGroupInfo>();
            this.SoftwareCollectionGroups = new List<SoftwareCollectionGroupInfo>();
        }

        [DataMember]
        public int ID { get; set; }

        [Required(ErrorMessageResourceName = "REQUIRED", ErrorMessageResourceType = typeof(ValidationStrings))]
        [StringLength(255, ErrorMessageResourceName = "MAX_LENGTH", ErrorMessageResourceType = typeof(ValidationStrings))]
        [DataMember]
        public string Name { get; set; }

        [StringLength(4000, ErrorMessageResourceName = "MAX_LENGTH", ErrorMessageResourceType = typeof(ValidationStrings))]
        [DataMember]
        public string Description { get; set; }

        [DataMember]
        public string ADGroupSID { get; set; }

        [DataMember]
        public bool BuiltIn { get; set; }

        [DataMember]
        public bool StagingDoubleAcknowledge { get; set; }

        [DataMember]
        public int StagingLimit { get; set; }

        [DataMember]
        public int StagingLimitWarning { get; set; }

        [DataMember]
        public int SWAssignmentDeviceLimit { get; set; }

        [DataMember]
        public int SWAssignmentDeviceLimitWarning { get; set; }

        [DataMember]
        public int SWAssignmentUserLimit { get; set; }

        [DataMember]
        public int SWAssignmentUserLimitWarning { get; set; }

        [Required(ErrorMessageResourceName = "REQUIRED", ErrorMessageResourceType = typeof(ValidationStrings))]
        [DataMember]
        public RoleInfo Role { get; set; }

        [DataMember]
        public ICollection<DeviceGroupInfo> DeviceGroups { get; set; }

        [DataMember]
        public ICollection<UserGroupInfo> UserGroups { get; set; }

        [DataMember]
        public ICollection<SoftwareCollectionGroupInfo> SoftwareCollectionGroups { get; set; }

        /// <summary>
        /// A limit of 0 means no limit; where a limit is set, its warning must not lie above it.
        /// </summary>
        public IEnumerable<ValidationResult> Validate(ValidationContext validationContext)
        {
            List<ValidationResult> result = new List<ValidationResult>();
            AddWarningAboveLimit(result, "StagingLimitWarning", StagingLimitWarning, StagingLimit);
            AddWarningAboveLimit(result, "SWAssignmentDeviceLimitWarning", SWAssignmentDeviceLimitWarning, SWAssignmentDeviceLimit);
            AddWarningAboveLimit(result, "SWAssignmentUserLimitWarning", SWAssignmentUserLimitWarning, SWAssignmentUserLimit);
            return result;
        }

        private static void AddWarningAboveLimit(List<ValidationResult> result, string name, int warning, int limit)
        {
            if (limit > 0 && warning > limit)
            {
                result.Add(new ValidationResult(String.Format("{0} '{1}' is greater than the limit '{2}'.", name, warning, limit), new[] { name }));
            }
        }
    }
}
