using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;
using Velvenor.ZenveVik.Management.Lang.Resources;

namespace Velvenor.ZenveVik.Management.Common.Permissions
{
    /// <summary>
    /// Software collections of the given member types whose names match the pattern belong to a
    /// software collection group.
    /// </summary>
    [DataContract]
    public class SoftwareCollectionCondition
    {
        [DataMember]
        public int ID { get; set; }

        [DataMember]
        public MemberTypeFlags MemberTypeFlags { get; set; }

        [Required(ErrorMessageResourceName = "REQUIRED", ErrorMessageResourceType = typeof(ValidationStrings))]
        [StringLength(2000, ErrorMessageResourceName = "MAX_LENGTH", ErrorMessageResourceType = typeof(ValidationStrings))]
        [DataMember]
        public string Pattern { get; set; }
    }
}
