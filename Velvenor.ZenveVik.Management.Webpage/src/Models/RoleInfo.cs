/*
 * Copies a role's ID, name, description and built-in flag between the service's role object and
 * the web page's model, field by field in both directions. Profile uses it for its required Role.
 */
using Velvenor.ZenveVik.Management.Lang;
using Velvenor.ZenveVik.Management.Lang.Resources;
using System;
using System.ComponentModel.DataAnnotations;
using System.Web;

namespace Velvenor.ZenveVik.Management.Webpage.Models
{
    public class RoleInfo
    {
        public RoleInfo() { }

        [LocalizedDisplayName("ID", NameResourceType = typeof(NameStrings))]
        public int ID { get; set; }

        [LocalizedDisplayName("ROLE_NAME", NameResourceType = typeof(NameStrings))]
        public string Name { get; set; }

        [LocalizedDisplayName("DESCRIPTION", NameResourceType = typeof(NameStrings))]
        public string Description { get; set; }

        [LocalizedDisplayName("BUILTIN", NameResourceType = typeof(NameStrings))]
        public bool BuiltIn { get; set; }

        /// <summary>
        /// Throws ArgumentNullException for a null input, which in turn makes
        /// Profile.ConvertFromServiceObject fail for a profile that has no role.
        /// </summary>
        public static RoleInfo ConvertFromServiceObject(Velvenor.ZenveVik.Management.Common.Permissions.RoleInfo serviceRoleInfo)
        {
            if (serviceRoleInfo == null)
                throw new ArgumentNullException("serviceRoleInfo");

            var result = new RoleInfo
            {
                ID = serviceRoleInfo.ID,
                Name = serviceRoleInfo.Name,
                Description = serviceRoleInfo.Description,
                BuiltIn = serviceRoleInfo.BuiltIn
            };
            return result;
        }

        /// <summary>
        /// Creates a new service object with the same four values and keeps no reference to this
        /// model.
        /// </summary>
        public Velvenor.ZenveVik.Management.Common.Permissions.RoleInfo ConvertToServiceObject()
        {
            var result = new Velvenor.ZenveVik.Management.Common.Permissions.RoleInfo
            {
                ID = this.ID,
                Name = this.Name,
                Description = this.Description,
                BuiltIn = this.BuiltIn
            };
            return result;
        }
    }
}
