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
        /// A profile holds no rules beyond its attributes.
        /// </summary>
        public IEnumerable<ValidationResult> Validate(ValidationContext validationContext)
        {
            return new List<ValidationResult>();
        }
    }
}
