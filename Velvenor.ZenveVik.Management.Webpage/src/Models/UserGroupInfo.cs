/*
 * Summarises a user group for list pages, adding edit and delete action states from the current
 * principal's permissions to the ID, name and description. ConvertFromServiceObject fills ID,
 * Name, Description and the two action states. ConvertToServiceObject sends back ID, Name and
 * Description only.
 */
using Velvenor.ZenveVik.Management.Lang;
using Velvenor.ZenveVik.Management.Lang.Resources;
using Velvenor.ZenveVik.Management.Webpage.Helpers;
using System.Security.Claims;

namespace Velvenor.ZenveVik.Management.Webpage.Models
{
    public class UserGroupInfo : ResourceGroupBase
    {
        public UserGroupInfo() { }

        [LocalizedDisplayName("DESCRIPTION", NameResourceType = typeof(NameStrings))]
        public string Description { get; set; }

        public PageActionState EditActionState { get; private set; }
        public PageActionState DeleteActionState { get; private set; }
        
        /// <summary>
        /// Neither converter touches this count, so it stays 0 unless the caller sets it.
        /// </summary>
        public int NumberOfMembers { get; set; }

        /// <summary>
        /// The result depends on ClaimsPrincipal.Current at call time. svcUserGroup must not be
        /// null.
        /// </summary>
        public static UserGroupInfo ConvertFromServiceObject(Common.Permissions.UserGroupInfo svcUserGroup)
        {
            // Edit and delete are each Enabled with the matching permission and Disabled without it;
            // neither is ever Inactive.
            PageActionState editActionState = PermissionManager.CheckResourceAccess(ClaimsPrincipal.Current, 
                                                "UserGroup_Edit") ? PageActionState.Enabled : PageActionState.Disabled;
            PageActionState deleteActionState = PermissionManager.CheckResourceAccess(ClaimsPrincipal.Current, 
                                                "UserGroup_Delete") ? PageActionState.Enabled : PageActionState.Disabled;

            return new UserGroupInfo()
            {
                ID = svcUserGroup.ID,
                Name = svcUserGroup.Name,
                Description = svcUserGroup.Description,
                EditActionState = editActionState,
                DeleteActionState = deleteActionState
            };
        }

        public Common.Permissions.UserGroupInfo ConvertToServiceObject()
        {
            return new Common.Permissions.UserGroupInfo()
            {
                ID = this.ID,
                Name = this.Name,
                Description = this.Description
            };
        }
    }
}
