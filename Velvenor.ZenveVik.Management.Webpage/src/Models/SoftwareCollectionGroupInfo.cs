/*
 * Summary of a software collection group for lists, built from the service object together with
 * the current user's access to the details, edit and delete pages. The action states are set only
 * inside ConvertFromServiceObject. ConvertToServiceObject returns just the ID, name and
 * description.
 */
using Velvenor.ZenveVik.Management.Common.Permissions;
using Velvenor.ZenveVik.Management.Lang;
using Velvenor.ZenveVik.Management.Lang.Resources;
using Velvenor.ZenveVik.Management.Webpage.Helpers;
using System.Security.Claims;
using System.Web;

namespace Velvenor.ZenveVik.Management.Webpage.Models
{
    public class SoftwareCollectionGroupInfo
    {
        public SoftwareCollectionGroupInfo() { }

        [LocalizedDisplayName("ID", NameResourceType = typeof(NameStrings))]
        public int ID { get; set; }

        [LocalizedDisplayName("NAME", NameResourceType = typeof(NameStrings))]
        public string Name { get; set; }

        [LocalizedDisplayName("DESCRIPTION", NameResourceType = typeof(NameStrings))]
        public string Description { get; set; }

        /// <summary>
        /// The private setters mean only the conversion below can set these, unlike Profile, whose
        /// action states are public.
        /// </summary>
        public PageActionState DetailsActionState { get; private set; }
        public PageActionState EditActionState { get; private set; }
        public PageActionState DeleteActionState { get; private set; }

        public static SoftwareCollectionGroupInfo ConvertFromServiceObject(Velvenor.ZenveVik.Management.Common.Permissions.SoftwareCollectionGroupInfo softwareCollectionGroup)
        {
            // Each action is Enabled or Hidden depending only on access to its own resource key
            // for ClaimsPrincipal.Current. Unlike Profile, no built-in flag takes part.
            PageActionState detailsActionState = PermissionManager.CheckResourceAccess(ClaimsPrincipal.Current, "SoftwareCollectionGroup_Index") ? PageActionState.Enabled : PageActionState.Hidden;
            PageActionState editActionState = PermissionManager.CheckResourceAccess(ClaimsPrincipal.Current, "SoftwareCollectionGroup_Edit") ? PageActionState.Enabled : PageActionState.Hidden;
            PageActionState deleteActionState = PermissionManager.CheckResourceAccess(ClaimsPrincipal.Current, "SoftwareCollectionGroup_Delete") ? PageActionState.Enabled : PageActionState.Hidden;

            var result = new SoftwareCollectionGroupInfo
            {
                ID = softwareCollectionGroup.ID,
                Name = softwareCollectionGroup.Name,
                Description = softwareCollectionGroup.Description,
                DetailsActionState = detailsActionState,
                EditActionState = editActionState,
                DeleteActionState = deleteActionState
            };

            return result;
        }

        /// <summary>
        /// The action states exist only for display and are not included in the service object.
        /// </summary>
        public Velvenor.ZenveVik.Management.Common.Permissions.SoftwareCollectionGroupInfo ConvertToServiceObject()
        {
            var result = new Velvenor.ZenveVik.Management.Common.Permissions.SoftwareCollectionGroupInfo
            {
                ID = this.ID,
                Name = this.Name,
                Description = this.Description
            };
            return result;
        }
    }

}
