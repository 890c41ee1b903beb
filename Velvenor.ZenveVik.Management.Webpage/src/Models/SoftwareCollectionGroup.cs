/*
 * Edit model for a software collection group with its list of conditions and the profiles
 * connected to it. Loading converts each condition and connected profile through its own type.
 * Saving sends back only the ID, name, description and converted conditions.
 */
using Velvenor.ZenveVik.Management.Lang;
using Velvenor.ZenveVik.Management.Lang.Resources;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Web.Mvc;

namespace Velvenor.ZenveVik.Management.Webpage.Models
{
    public class SoftwareCollectionGroup
    {
        public SoftwareCollectionGroup()
        {
            // Starts with an empty list so a new group can have conditions added, and so
            // ConvertToServiceObject can enumerate it.
            Conditions = new List<SoftwareCollectionCondition>();
        }

        [LocalizedDisplayName("ID", NameResourceType = typeof(NameStrings))]
        public int ID { get; set; }

        [Required(ErrorMessageResourceName = "REQUIRED", ErrorMessageResourceType = typeof(ValidationStrings))]
        [StringLength(255, ErrorMessageResourceName = "MAX_LENGTH", ErrorMessageResourceType = typeof(ValidationStrings))]
        [LocalizedDisplayName("NAME", NameResourceType = typeof(NameStrings))]
        [AllowHtml]
        public string Name { get; set; }

        [StringLength(4000, ErrorMessageResourceName = "MAX_LENGTH", ErrorMessageResourceType = typeof(ValidationStrings))]
        [LocalizedDisplayName("DESCRIPTION", NameResourceType = typeof(NameStrings))]
        [AllowHtml]
        public string Description { get; set; }

        /// <summary>
        /// Required only rejects null here, so an empty list still passes validation.
        /// </summary>
        [Required(ErrorMessageResourceName = "REQUIRED", ErrorMessageResourceType = typeof(ValidationStrings))]
        public List<SoftwareCollectionCondition> Conditions { get; set; }

        /// <summary>
        /// Filled only on load and not sent back to the service, so it is display data.
        /// </summary>
        public ICollection<ProfileInfo> ConnectedProfiles { get; set; }

        /// <summary>
        /// Each condition is given a fresh Guid by its own conversion. A null entry among the
        /// connected profiles makes ProfileInfo.ConvertFromServiceObject throw.
        /// </summary>
        public static SoftwareCollectionGroup ConvertFromServiceObject(Velvenor.ZenveVik.Management.Common.Permissions.SoftwareCollectionGroup serviceGroup)
        {
            return new SoftwareCollectionGroup
            {
                ID = serviceGroup.ID,
                Name = serviceGroup.Name,
                Description = serviceGroup.Description,
                Conditions = serviceGroup.Conditions.Select(x => SoftwareCollectionCondition.ConvertFromServiceObject(x)).ToList(),
                ConnectedProfiles = serviceGroup.ConnectedProfiles.Select(x => ProfileInfo.ConvertFromServiceObject(x)).ToList()
            };
        }

        /// <summary>
        /// Expects Conditions to be non-null, because it is enumerated directly. ConnectedProfiles
        /// is left out of the result.
        /// </summary>
        public Velvenor.ZenveVik.Management.Common.Permissions.SoftwareCollectionGroup ConvertToServiceObject()
        {
            return new Velvenor.ZenveVik.Management.Common.Permissions.SoftwareCollectionGroup
            {
                ID = this.ID,
                Name = this.Name,
                Description = this.Description,
                Conditions = this.Conditions.Select(x => x.ConvertToServiceObject()).ToList()
            };
        }
    }
}
