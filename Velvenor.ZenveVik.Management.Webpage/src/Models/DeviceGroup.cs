/*
 * Editable model of a device group: a name, a description, a list of conditions and the profiles
 * connected to the group. Reading from ModelPermissions.DeviceGroup converts both conditions and
 * connected profiles. Writing back sends only the group fields and the converted conditions, so
 * profile links are never changed through this model.
 */
using System.Collections.Generic;
using System.Linq;
using System.Web;
using ModelPermissions = Velvenor.ZenveVik.Management.Common.Permissions;
using Resources = Velvenor.ZenveVik.Management.Lang.Resources;
using System.ComponentModel.DataAnnotations;
using System.Web.Mvc;

namespace Velvenor.ZenveVik.Management.Webpage.Models
{
    public class DeviceGroup
    {
        /// <summary>
        /// Starts with an empty condition list so the form can add conditions. ConnectedProfiles
        /// stays null on this path.
        /// </summary>
        public DeviceGroup()
        {
            this.Conditions = new List<AbstractCondition>();
        }

        /// <summary>
        /// Keeps the given list and collection references instead of copying them.
        /// </summary>
        public DeviceGroup(int id, string name, string description, List<AbstractCondition> conditions, 
            ICollection<ProfileInfo> connectedProfiles)
        {
            this.ID = id;
            this.Name = name;
            this.Description = description;
            this.Conditions = conditions;
            this.ConnectedProfiles = connectedProfiles;
        }

        [Lang.LocalizedDisplayName("ID", NameResourceType = typeof(Resources.NameStrings))]
        public int ID { get; set; }

        [Required(ErrorMessageResourceName = "REQUIRED", ErrorMessageResourceType = typeof(Resources.ValidationStrings))]
        [StringLength(255, ErrorMessageResourceName = "MAX_LENGTH", ErrorMessageResourceType = typeof(Resources.ValidationStrings))]
        [Lang.LocalizedDisplayName("NAME", NameResourceType = typeof(Resources.NameStrings))]
        [AllowHtml]
        public string Name { get; set; }

        [StringLength(4000, ErrorMessageResourceName = "MAX_LENGTH", ErrorMessageResourceType = typeof(Resources.ValidationStrings))]
        [Lang.LocalizedDisplayName("DESCRIPTION", NameResourceType = typeof(Resources.NameStrings))]
        [AllowHtml]
        public string Description { get; set; }

        /// <summary>
        /// RequiredAttribute only rejects a null list. An empty list still passes validation.
        /// </summary>
        [Required(ErrorMessageResourceName = "REQUIRED", ErrorMessageResourceType = typeof(Resources.ValidationStrings))]
        public List<AbstractCondition> Conditions { get; set; }

        public ICollection<ProfileInfo> ConnectedProfiles { get; set; }

        /// <summary>
        /// Each service condition goes through AbstractCondition.ConvertFromServiceObject. Each
        /// connected profile goes through ProfileInfo.ConvertFromServiceObject. Both results are
        /// materialised with ToList, and order is kept.
        /// </summary>
        public static DeviceGroup ConvertFromServiceObject(ModelPermissions.DeviceGroup serviceDeviceGroup)
        {
            var convertedDeviceGroup = new DeviceGroup(serviceDeviceGroup.ID,
                serviceDeviceGroup.Name, serviceDeviceGroup.Description,
                serviceDeviceGroup.Conditions.Select(x => AbstractCondition.ConvertFromServiceObject(x)).ToList(),
                serviceDeviceGroup.ConnectedProfiles.Select(x => ProfileInfo.ConvertFromServiceObject(x)).ToList()
                );
            return convertedDeviceGroup;
        }

        /// <summary>
        /// ConnectedProfiles is not included. Each condition converts itself through its own
        /// ConvertToServiceObject.
        /// </summary>
        public ModelPermissions.DeviceGroup ConvertToServiceObject()
        {
            var serviceDeviceGroup = new ModelPermissions.DeviceGroup()
            {
                ID = this.ID,
                Name = this.Name,
                Description = this.Description,
                Conditions = this.Conditions.Select(x => x.ConvertToServiceObject()).ToList(),
            };
            return serviceDeviceGroup;
        }
    }
}
