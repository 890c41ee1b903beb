using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;
using Velvenor.ZenveVik.Management.Lang.Resources;

namespace Velvenor.ZenveVik.Management.Common.Permissions
{
    /// <summary>
    /// A group of software collections given by conditions on their names and member types.
    /// </summary>
    [DataContract]
    public class SoftwareCollectionGroup : IValidatableObject
    {
        public SoftwareCollectionGroup()
        {
            this.Conditions = new List<SoftwareCollectionCondition>();
            this.ConnectedProfiles = new List<ProfileInfo>();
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

        [Required(ErrorMessageResourceName = "REQUIRED", ErrorMessageResourceType = typeof(ValidationStrings))]
        [DataMember]
        public ICollection<SoftwareCollectionCondition> Conditions { get; set; }

        /// <summary>
        /// The profiles that name this group; filled by the server, not stored from here.
        /// </summary>
        [DataMember]
        public ICollection<ProfileInfo> ConnectedProfiles { get; set; }

        /// <summary>
        /// Validates every condition too, so all problems are reported together.
        /// </summary>
        public IEnumerable<ValidationResult> Validate(ValidationContext validationContext)
        {
            List<ValidationResult> result = new List<ValidationResult>();
            if (this.Conditions != null)
            {
                foreach (var condition in this.Conditions)
                {
                    result.AddRange(condition.Validate());
                }
            }

            return result;
        }
    }
}
