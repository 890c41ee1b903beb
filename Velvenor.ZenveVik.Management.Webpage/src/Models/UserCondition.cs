/*
 * Represents one attribute-and-pattern rule for forms and converts it to and from the service
 * condition. Validation requires both values as text of at most 255 and 2000 characters.
 * Conversion in stamps each instance with a new Guid, and conversion out sends only ID, Attribute
 * and Pattern.
 */
using Velvenor.ZenveVik.Management.Lang;
using Velvenor.ZenveVik.Management.Lang.Resources;
using System;
using System.ComponentModel.DataAnnotations;

namespace Velvenor.ZenveVik.Management.Webpage.Models
{
    public class UserCondition
    {
        public UserCondition() { }

        public int ID { get; set; }

        /// <summary>
        /// The service does not store this value. Two conversions of the same condition get
        /// different values, and ConvertToServiceObject drops it.
        /// </summary>
        public Guid Guid { get; set; }

        [Required(ErrorMessageResourceType = typeof(ValidationStrings), ErrorMessageResourceName = "REQUIRED")]
        [StringLength(255, ErrorMessageResourceType = typeof(ValidationStrings), ErrorMessageResourceName = "MAX_LENGTH")]
        [LocalizedDisplayName("ATTRIBUTE", NameResourceType = typeof(NameStrings))]
        public string Attribute { get; set; }

        [Required(ErrorMessageResourceType = typeof(ValidationStrings), ErrorMessageResourceName = "REQUIRED")]
        [StringLength(2000, ErrorMessageResourceType = typeof(ValidationStrings), ErrorMessageResourceName = "MAX_LENGTH")]
        [LocalizedDisplayName("PATTERN", NameResourceType = typeof(NameStrings))]
        public string Pattern { get; set; }

        /// <summary>
        /// svcUserCondition must not be null, because it is dereferenced without a check.
        /// </summary>
        public static UserCondition ConvertFromServiceObject(Common.Permissions.UserCondition svcUserCondition)
        {
            return new UserCondition()
            {
                ID = svcUserCondition.ID,
                Attribute = svcUserCondition.Attribute,
                Pattern = svcUserCondition.Pattern,
                Guid = Guid.NewGuid()
            };
        }

        public Common.Permissions.UserCondition ConvertToServiceObject()
        {
            return new Common.Permissions.UserCondition()
            {
                ID = this.ID,
                Attribute = this.Attribute,
                Pattern = this.Pattern
            };
        }
    }
}
