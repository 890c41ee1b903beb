/*
 * Holds a user group for editing: a required, length-limited name, a description that may contain
 * HTML, its conditions, and the profiles connected to it. Conversion in maps every condition and
 * profile through their own converters. Conversion out rebuilds the service group from ID, name,
 * description and conditions, and leaves ConnectedProfiles behind.
 */
using Velvenor.ZenveVik.Management.Lang;
using Velvenor.ZenveVik.Management.Lang.Resources;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Web.Mvc;

namespace Velvenor.ZenveVik.Management.Webpage.Models
{
    public class UserGroup
    {
        /// <summary>
        /// Starting with an empty list keeps Conditions non-null, which is all RequiredAttribute
        /// checks for a list. An empty list therefore still passes validation.
        /// </summary>
        public UserGroup()
        {
            Conditions = new List<UserCondition>();
        }

        [LocalizedDisplayName("ID", NameResourceType = typeof(NameStrings))]
        public int ID { get; set; }

        [Required(ErrorMessageResourceType = typeof(ValidationStrings), ErrorMessageResourceName = "REQUIRED")]
        [StringLength(255, ErrorMessageResourceType = typeof(ValidationStrings), ErrorMessageResourceName = "MAX_LENGTH")]
        [LocalizedDisplayName("NAME", NameResourceType = typeof(NameStrings))]
        public string Name { get; set; }

        /// <summary>
        /// AllowHtml exempts this property from MVC request validation, so markup in a posted
        /// description is accepted rather than rejected.
        /// </summary>
        [StringLength(4000, ErrorMessageResourceType = typeof(ValidationStrings), ErrorMessageResourceName = "MAX_LENGTH")]
        [LocalizedDisplayName("DESCRIPTION", NameResourceType = typeof(NameStrings))]
        [AllowHtml]
        public string Description { get; set; }

        [Required(ErrorMessageResourceType = typeof(ValidationStrings), ErrorMessageResourceName = "REQUIRED")]
        public List<UserCondition> Conditions { get; set; }

        public ICollection<ProfileInfo> ConnectedProfiles { get; set; }

        /// <summary>
        /// Select throws on a null source, so the service group's Conditions and ConnectedProfiles
        /// must both be non-null. Each condition gets a new Guid here.
        /// </summary>
        public static UserGroup ConvertFromServiceObject(Common.Permissions.UserGroup svcUserGroup)
        {
            return new UserGroup()
            {
                ID = svcUserGroup.ID,
                Name = svcUserGroup.Name,
                Description = svcUserGroup.Description,
                Conditions = svcUserGroup.Conditions.Select(x => UserCondition.ConvertFromServiceObject(x)).ToList(),
                ConnectedProfiles = svcUserGroup.ConnectedProfiles.Select(x => ProfileInfo.ConvertFromServiceObject(x)).ToList()
            };
        }

        public Common.Permissions.UserGroup ConvertToServiceObject()
        {
            return new Common.Permissions.UserGroup()
            {
                ID = this.ID,
                Name = this.Name,
                Description = this.Description,
                Conditions = this.Conditions.Select(x => x.ConvertToServiceObject()),
            };
        }
    }
}
