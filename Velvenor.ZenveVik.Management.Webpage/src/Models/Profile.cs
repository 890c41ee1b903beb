/*
 * Maps permission profiles between the management service's objects and the web page's models.
 * Profile.ConvertFromServiceObject builds the editable model: limits of zero or below become empty
 * values, the directory group is looked up from its SID, and the current user's permissions decide
 * which details, edit and delete actions appear. ConvertToServiceObject reverses this, writing
 * empty limits back as 0 and the group back as its SID. Role and group entries are converted by
 * their own types' conversion methods. ProfileInfo is a one-way summary that
 * SoftwareCollectionGroup reads for its connected profiles.
 */
using Velvenor.ActiveDirectory;
using Velvenor.ZenveVik.Management.Common.Permissions;
using Velvenor.ZenveVik.Management.Lang;
using Velvenor.ZenveVik.Management.Lang.Resources;
using Velvenor.ZenveVik.Management.Webpage.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;
using System.Web;
using System.Web.Mvc;
using System.ComponentModel.DataAnnotations;

namespace Velvenor.ZenveVik.Management.Webpage.Models
{
    /// <summary>
    /// Editable profile model whose validation attributes are checked during MVC model binding; the
    /// action states are set for display only and are not sent back to the service.
    /// </summary>
    public class Profile
    {
        public Profile() { }

        [LocalizedDisplayName("ID", NameResourceType = typeof(NameStrings))]
        public int ID { get; set; }
        
        /// <summary>
        /// AllowHtml lets markup in this field pass MVC request validation, so the value must be
        /// encoded wherever it is rendered.
        /// </summary>
        [LocalizedDisplayName("PROFILE_NAME", NameResourceType = typeof(NameStrings))]
        [Required(ErrorMessageResourceName = "REQUIRED", ErrorMessageResourceType = typeof(ValidationStrings))]
        [StringLength(255, ErrorMessageResourceName = "MAX_LENGTH", ErrorMessageResourceType = typeof(ValidationStrings))]
        [AllowHtml]
        public string Name { get; set; }

        [LocalizedDisplayName("DESCRIPTION", NameResourceType = typeof(NameStrings))]
        [StringLength(4000, ErrorMessageResourceName = "MAX_LENGTH", ErrorMessageResourceType = typeof(ValidationStrings))]
        [AllowHtml]
        public string Description { get; set; }

        /// <summary>
        /// Holds the resolved directory group object, while the service side stores only its SID;
        /// the two conversion methods translate between them.
        /// </summary>
        [LocalizedDisplayName("ADGROUP", NameResourceType = typeof(NameStrings))]
        public Group ActiveDirectoryGroup { get; set; }

        [LocalizedDisplayName("ADGROUP", NameResourceType = typeof(NameStrings))]
        public string ActiveDirectoryGroupName
        {
            get
            {
                // Returns an empty string when no group was resolved, so views can show the name
                // without a null check.
                return ActiveDirectoryGroup == null ? string.Empty : ActiveDirectoryGroup.Name;
            }
        }

        /// <summary>
        /// A built-in profile gets hidden edit and delete actions in ConvertFromServiceObject,
        /// whatever the user's permissions.
        /// </summary>
        [LocalizedDisplayName("BUILTIN", NameResourceType = typeof(NameStrings))]
        public bool BuiltIn { get; set; }

        [LocalizedDisplayName("STAGING_DOUBLE_ACKNOWLEDGE", NameResourceType = typeof(NameStrings))]
        public bool StagingDoubleAcknowledge { get; set; }

        /// <summary>
        /// Null means no limit; when a value is set it must be at least 1, so 0 or a negative entry
        /// fails validation. A value of 0 reaches the service only through the null-to-0 mapping in
        /// ConvertToServiceObject.
        /// </summary>
        [LocalizedDisplayName("STAGING_LIMIT", NameResourceType = typeof(NameStrings))]
        [Range(1, Int32.MaxValue, ErrorMessageResourceName = "RANGE_POSITIVE", ErrorMessageResourceType = typeof(ValidationStrings))]
        public int? StagingLimit { get; set; }

        [LocalizedDisplayName("STAGING_LIMIT_WARNING", NameResourceType = typeof(NameStrings))]
        [Range(1, Int32.MaxValue, ErrorMessageResourceName = "RANGE_POSITIVE", ErrorMessageResourceType = typeof(ValidationStrings))]
        public int? StagingLimitWarning { get; set; }
        
        [LocalizedDisplayName("SWASSIGNMENT_DEVICELIMIT", NameResourceType = typeof(NameStrings))]
        [Range(1, Int32.MaxValue, ErrorMessageResourceName = "RANGE_POSITIVE", ErrorMessageResourceType = typeof(ValidationStrings))]
        public int? SWAssignmentDeviceLimit { get; set; }

        [LocalizedDisplayName("SWASSIGNMENT_DEVICELIMIT_WARNING", NameResourceType = typeof(NameStrings))]
        [Range(1, Int32.MaxValue, ErrorMessageResourceName = "RANGE_POSITIVE", ErrorMessageResourceType = typeof(ValidationStrings))]
        public int? SWAssignmentDeviceLimitWarning { get; set; }

        [LocalizedDisplayName("SWASSIGNMENT_USERLIMIT", NameResourceType = typeof(NameStrings))]
        [Range(1, Int32.MaxValue, ErrorMessageResourceName = "RANGE_POSITIVE", ErrorMessageResourceType = typeof(ValidationStrings))]
        public int? SWAssignmentUserLimit { get; set; }

        [LocalizedDisplayName("SWASSIGNMENT_USERLIMIT_WARNING", NameResourceType = typeof(NameStrings))]
        [Range(1, Int32.MaxValue, ErrorMessageResourceName = "RANGE_POSITIVE", ErrorMessageResourceType = typeof(ValidationStrings))]
        public int? SWAssignmentUserLimitWarning { get; set; }

        [Required(ErrorMessageResourceName = "REQUIRED", ErrorMessageResourceType = typeof(ValidationStrings))]
        public RoleInfo Role { get; set; }

        // Any limitation was set
        public bool IsOneLimitationSet
        {
            // True if double acknowledgement is on or any of the six limits has a value. For
            // example, a service profile with every limit at 0 and no double acknowledgement loads
            // as all nulls, and this returns false.
            get { return StagingDoubleAcknowledge || StagingLimit.HasValue || StagingLimitWarning.HasValue || SWAssignmentDeviceLimit.HasValue || SWAssignmentDeviceLimitWarning.HasValue || SWAssignmentUserLimit.HasValue || SWAssignmentUserLimitWarning.HasValue; }
        }

        public List<DeviceGroupInfo> DeviceGroups { get; set; }
        public List<UserGroupInfo> UserGroups { get; set; }
        public List<SoftwareCollectionGroupInfo> SoftwareCollectionGroups { get; set; }

        /// <summary>
        /// Each of these is Enabled or Hidden, set by ConvertFromServiceObject from the current
        /// user's access to the matching profile resource.
        /// </summary>
        public PageActionState DetailsActionState { get; set; }
        public PageActionState EditActionState { get; set; }
        public PageActionState DeleteActionState { get; set; }

        public static Profile ConvertFromServiceObject(Velvenor.ZenveVik.Management.Common.Permissions.Profile serviceProfile)
        {
            // Access is checked against ClaimsPrincipal.Current, so the result depends on the user
            // of the request doing the conversion.
            PageActionState detailsActionState = PermissionManager.CheckResourceAccess(ClaimsPrincipal.Current, "Profile_Index") ? PageActionState.Enabled : PageActionState.Hidden;
            bool checkEdit = PermissionManager.CheckResourceAccess(ClaimsPrincipal.Current, "Profile_Edit");
            // Edit needs both the permission and a non-built-in profile. For example, a built-in
            // profile stays Hidden even for a user who has Profile_Edit. Delete follows the same
            // rule.
            PageActionState editActionState = (!serviceProfile.BuiltIn && checkEdit) ? PageActionState.Enabled : PageActionState.Hidden;
            bool checkDelete = PermissionManager.CheckResourceAccess(ClaimsPrincipal.Current, "Profile_Delete");
            PageActionState deleteActionState = (!serviceProfile.BuiltIn && checkDelete) ? PageActionState.Enabled : PageActionState.Hidden;

            // Each limit of 0 or below becomes null, so the edit form shows it as empty. For
            // example, StagingLimit 0 becomes null and 25 stays 25. The role goes through
            // RoleInfo.ConvertFromServiceObject, which throws ArgumentNullException when the
            // service profile has no role.
            var result = new Profile
            {
                ID = serviceProfile.ID,
                Name = serviceProfile.Name,
                Description = serviceProfile.Description,
                BuiltIn = serviceProfile.BuiltIn,
                StagingDoubleAcknowledge = serviceProfile.StagingDoubleAcknowledge,
                StagingLimit = serviceProfile.StagingLimit <= 0 ? (int?)null : serviceProfile.StagingLimit,
                StagingLimitWarning = serviceProfile.StagingLimitWarning <= 0 ? (int?)null : serviceProfile.StagingLimitWarning,
                SWAssignmentDeviceLimit = serviceProfile.SWAssignmentDeviceLimit <= 0 ? (int?)null : serviceProfile.SWAssignmentDeviceLimit,
                SWAssignmentDeviceLimitWarning = serviceProfile.SWAssignmentDeviceLimitWarning <= 0 ? (int?)null : serviceProfile.SWAssignmentDeviceLimitWarning,
                SWAssignmentUserLimit = serviceProfile.SWAssignmentUserLimit <= 0 ? (int?)null : serviceProfile.SWAssignmentUserLimit,
                SWAssignmentUserLimitWarning = serviceProfile.SWAssignmentUserLimitWarning <= 0 ? (int?)null : serviceProfile.SWAssignmentUserLimitWarning,
                Role = RoleInfo.ConvertFromServiceObject(serviceProfile.Role),
                DeviceGroups = serviceProfile.DeviceGroups.Select(x => DeviceGroupInfo.ConvertFromServiceObject(x)).ToList(),
                UserGroups = serviceProfile.UserGroups.Select(x => UserGroupInfo.ConvertFromServiceObject(x)).ToList(),
                SoftwareCollectionGroups = serviceProfile.SoftwareCollectionGroups.Select(x => SoftwareCollectionGroupInfo.ConvertFromServiceObject(x)).ToList(),
                EditActionState = editActionState,
                DeleteActionState = deleteActionState,
                DetailsActionState = detailsActionState,
                ActiveDirectoryGroup = ActiveDirectoryHelper.FindGroupBySid(serviceProfile.ADGroupSID)
            };
            return result;
        }

        /// <summary>
        /// Builds the service object from the edited model; the action states and the resolved
        /// group object are not carried over, only the group's SID.
        /// </summary>
        public Velvenor.ZenveVik.Management.Common.Permissions.Profile ConvertToServiceObject()
        {
            // With no group chosen the SID stays null.
            string ad = null;
            if (ActiveDirectoryGroup != null)
                ad = ActiveDirectoryGroup.Sid;

            // Scratch variable reused by each limit below, so every nullable is read once and then
            // mapped: null becomes 0, any other value is kept.
            int? i;

            // A null Role or a null group list stays null instead of becoming an empty value.
            var result = new Velvenor.ZenveVik.Management.Common.Permissions.Profile
            {
                ID = this.ID,
                Name = this.Name,
                Description = this.Description,
                ADGroupSID = ad,
                BuiltIn = this.BuiltIn,
                StagingDoubleAcknowledge = this.StagingDoubleAcknowledge,
                StagingLimit = (i = StagingLimit) == null ? 0 : i.Value,
                StagingLimitWarning = (i = StagingLimitWarning) == null ? 0 : i.Value,
                SWAssignmentDeviceLimit = (i = SWAssignmentDeviceLimit) == null ? 0 : i.Value,
                SWAssignmentDeviceLimitWarning = (i = SWAssignmentDeviceLimitWarning) == null ? 0 : i.Value,
                SWAssignmentUserLimit = (i = SWAssignmentUserLimit) == null ? 0 : i.Value,
                SWAssignmentUserLimitWarning = (i = SWAssignmentUserLimitWarning) == null ? 0 : i.Value,
                Role = Role == null ? null : Role.ConvertToServiceObject(),
                DeviceGroups = DeviceGroups == null ? null : DeviceGroups.Select(x => x.ConvertToServiceObject()).ToList(),
                UserGroups = UserGroups == null ? null : UserGroups.Select(x => x.ConvertToServiceObject()).ToList(),
                SoftwareCollectionGroups = SoftwareCollectionGroups == null ? null : SoftwareCollectionGroups.Select(x => x.ConvertToServiceObject()).ToList()
            };
            return result;
        }
    }

    /// <summary>
    /// Read-only summary of a profile, filled only from the service; it keeps the raw group SID and
    /// does not look up the group.
    /// </summary>
    public class ProfileInfo
    {
        public ProfileInfo() { }

        [LocalizedDisplayName("ID", NameResourceType = typeof(NameStrings))]
        public int ID { get; set; }

        [LocalizedDisplayName("PROFILE_NAME", NameResourceType = typeof(NameStrings))]
        public string Name { get; set; }

        [LocalizedDisplayName("DESCRIPTION", NameResourceType = typeof(NameStrings))]
        public string Description { get; set; }

        [LocalizedDisplayName("ADGROUPSID", NameResourceType = typeof(NameStrings))]
        public string ADGroupSID { get; set; }

        [LocalizedDisplayName("BUILTIN", NameResourceType = typeof(NameStrings))]
        public bool BuiltIn { get; set; }

        /// <summary>
        /// Unlike Profile.ConvertFromServiceObject, this checks its argument and throws
        /// ArgumentNullException when it is null.
        /// </summary>
        public static ProfileInfo ConvertFromServiceObject(Velvenor.ZenveVik.Management.Common.Permissions.ProfileInfo serviceProfileInfo)
        {
            if (serviceProfileInfo == null)
                throw new ArgumentNullException("serviceProfileInfo");
            var result = new ProfileInfo
            {
                ID = serviceProfileInfo.ID,
                Name = serviceProfileInfo.Name,
                Description = serviceProfileInfo.Description,
                ADGroupSID = serviceProfileInfo.ADGroupSID,
                BuiltIn = serviceProfileInfo.BuiltIn
            };
            return result;
        }
    }
}
