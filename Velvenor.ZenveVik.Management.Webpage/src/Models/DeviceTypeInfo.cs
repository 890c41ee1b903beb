/*
 * Row model for a device type listing. It copies ID, name and collection ID from the service
 * DeviceTypeInfo. For the current user, it also records whether the details, edit, delete and copy
 * actions are accessible. Each of the four states comes from one
 * PermissionManager.CheckResourceAccess call with ClaimsPrincipal.Current, a resource key and the
 * item's ProfileIDs. The states therefore reflect whichever principal is current when the
 * conversion runs.
 */
using System.Security.Claims;
using Velvenor.ZenveVik.Management.Common.DeviceTypes;
using Velvenor.ZenveVik.Management.Lang;
using Velvenor.ZenveVik.Management.Lang.Resources;
using Velvenor.ZenveVik.Management.Webpage.Helpers;

namespace Velvenor.ZenveVik.Management.Webpage.Models
{
    public class DeviceTypeInfo
    {
        [LocalizedDisplayName("ID", NameResourceType = typeof(NameStrings))]
        public int ID { get; set; }
        [LocalizedDisplayName("NAME", NameResourceType = typeof(NameStrings))]
        public string Name { get; set; }
        [LocalizedDisplayName("COLLECTION_ID", NameResourceType = typeof(NameStrings))]
        public string CollectionID { get; set; }
        [LocalizedDisplayName("COLLECTION_NAME", NameResourceType = typeof(NameStrings))]
        public string CollectionName { get; set; }
        /// <summary>
        /// These four states are set only by ConvertFromServiceObject. The parameterless
        /// constructor leaves them at the enum's default value.
        /// </summary>
        public PageActionState DetailsActionState { get; set; }
        public PageActionState EditActionState { get; set; }
        public PageActionState DeleteActionState { get; set; }
        public PageActionState CopyActionState { get; set; }

        public DeviceTypeInfo()
        {
        }

        /// <summary>
        /// Each check maps true to Accessible and false to Inaccessible, independently of the
        /// others. For example, a user allowed to view and edit but not delete or copy gets
        /// Accessible, Accessible, Inaccessible, Inaccessible. CollectionName is not set here and
        /// stays null.
        /// </summary>
        public static DeviceTypeInfo ConvertFromServiceObject(Common.DeviceTypes.DeviceTypeInfo serviceDeviceTypeInfo)
        {
            // The details state is checked against the "DeviceType_Index" resource key.
            PageActionState detailsActionState = PermissionManager.CheckResourceAccess(ClaimsPrincipal.Current,
                "DeviceType_Index", serviceDeviceTypeInfo.ProfileIDs)
                ? PageActionState.Accessible
                : PageActionState.Inaccessible;
            PageActionState editActionState =
                PermissionManager.CheckResourceAccess(ClaimsPrincipal.Current, "DeviceType_Edit", serviceDeviceTypeInfo.ProfileIDs)
                    ? PageActionState.Accessible
                    : PageActionState.Inaccessible;
            PageActionState deleteActionState =
               PermissionManager.CheckResourceAccess(ClaimsPrincipal.Current, "DeviceType_Delete", serviceDeviceTypeInfo.ProfileIDs)
                   ? PageActionState.Accessible
                   : PageActionState.Inaccessible;
            PageActionState copyActionState =
                PermissionManager.CheckResourceAccess(ClaimsPrincipal.Current, "DeviceType_Copy", serviceDeviceTypeInfo.ProfileIDs)
                    ? PageActionState.Accessible
                    : PageActionState.Inaccessible;
            return new DeviceTypeInfo
            {
                ID = serviceDeviceTypeInfo.ID,
                Name = serviceDeviceTypeInfo.Name,
                CollectionID = serviceDeviceTypeInfo.CollectionID,
                DetailsActionState = detailsActionState,
                EditActionState = editActionState,
                DeleteActionState = deleteActionState,
                CopyActionState = copyActionState
            };
        }
    }
}
