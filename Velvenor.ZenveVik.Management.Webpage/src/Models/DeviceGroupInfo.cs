/*
 * List-row model for a device group. ID and Name are inherited from ResourceGroupBase, and it adds
 * a description and a member count. During conversion from the service, it checks the current
 * user's claims for the edit and delete permissions. It stores the result as PageActionState
 * values, so the view can enable those actions or show them as not permitted.
 */
using System.Web;
using Lang = Velvenor.ZenveVik.Management.Lang.Resources;
using Velvenor.ZenveVik.Management.Webpage.Helpers;
using Velvenor.ZenveVik.Management.Lang;
using System.Security.Claims;

namespace Velvenor.ZenveVik.Management.Webpage.Models
{
    public class DeviceGroupInfo : ResourceGroupBase
    {
        public DeviceGroupInfo()
        { }

        [LocalizedDisplayName("DESCRIPTION", NameResourceType = typeof(Lang.Resources.NameStrings))]
        public string Description { get; set; }

        /// <summary>
        /// Only ConvertFromServiceObject sets these, so the states reflect whoever was the current
        /// principal when the conversion ran.
        /// </summary>
        public PageActionState EditActionState { get; private set; }
        public PageActionState DeleteActionState { get; private set; }

        /// <summary>
        /// Neither conversion method sets or sends this count, so other code must fill it.
        /// </summary>
        public int NumberOfMembers { get; set; }

        /// <summary>
        /// Each action starts as Enabled. It becomes NoPermission when PermissionManager denies
        /// ClaimsPrincipal.Current access to "DeviceGroup_Edit" or "DeviceGroup_Delete". The two
        /// checks are independent, so a user may be able to edit a group but not delete it.
        /// </summary>
        public static DeviceGroupInfo ConvertFromServiceObject(Common.Permissions.DeviceGroupInfo serviceDeviceGroupInfo)
        {
            PageActionState editActionState = PageActionState.Enabled;
            if (!PermissionManager.CheckResourceAccess(ClaimsPrincipal.Current, "DeviceGroup_Edit"))
            {
                editActionState = PageActionState.NoPermission;
            }

            PageActionState deleteActionState = PageActionState.Enabled;
            if (!PermissionManager.CheckResourceAccess(ClaimsPrincipal.Current, "DeviceGroup_Delete"))
            {
                deleteActionState = PageActionState.NoPermission;
            }

            var convertedDeviceGroup = new DeviceGroupInfo()
            {
                ID = serviceDeviceGroupInfo.ID,
                Name = serviceDeviceGroupInfo.Name,
                Description = serviceDeviceGroupInfo.Description,
                EditActionState = editActionState,
                DeleteActionState = deleteActionState
            };
            return convertedDeviceGroup;
        }

        /// <summary>
        /// Sends only ID, Name and Description. The action states and NumberOfMembers exist only on
        /// the page.
        /// </summary>
        public Common.Permissions.DeviceGroupInfo ConvertToServiceObject()
        {
            var serviceDeviceGroup = new Common.Permissions.DeviceGroupInfo
            {
                ID = this.ID,
                Name = this.Name,
                Description = this.Description
            };
            return serviceDeviceGroup;
        }
    }
}
