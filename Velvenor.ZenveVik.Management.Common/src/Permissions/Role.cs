using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;
using Velvenor.ZenveVik.Management.Lang.Resources;

namespace Velvenor.ZenveVik.Management.Common.Permissions
{
    /// <summary>
    /// A named set of permissions that profiles refer to.
    /// </summary>
    [DataContract]
    public class Role
    {
        public Role()
        {
            this.Permissions = new List<Permission>();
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
        public bool BuiltIn { get; set; }

        [DataMember]
        public ICollection<Permission> Permissions { get; set; }
    }
}
