/*
 * Models a directory user for the pages, pairing the service user's identity fields and summary
 * states with per-action states derived from the current principal's permissions.
 * ConvertFromServiceObject is the path in. It checks permissions through PermissionManager, maps
 * the three service states through EnumConverter, and copies group and device names into new
 * lists. ToServiceObject is the path back and carries only the identity fields and the two name
 * lists; summary states and action states stay on the page side.
 */
using Velvenor.ZenveVik.Management.Common;
using Velvenor.ZenveVik.Management.Common.Devices;
using Velvenor.ZenveVik.Management.Lang;
using Velvenor.ZenveVik.Management.Lang.Resources;
using Velvenor.ZenveVik.Management.Webpage.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;
using System.Web;

namespace Velvenor.ZenveVik.Management.Webpage.Models
{
    public class User : IResource
    {
        /// <summary>
        /// Both lists start empty, so NumberOfPrimaryDevices and any enumeration work on a
        /// default-constructed user without null checks.
        /// </summary>
        public User()
        {
            PrimaryDevices = new List<string>();
            UserADGroups = new List<string>();
        }

        public int ID { get; set; }

        [LocalizedDisplayName("NAME", NameResourceType = typeof(NameStrings))]
        public string FullName { get; set; }

        [LocalizedDisplayName("USER_NAME", NameResourceType = typeof(NameStrings))]
        public string UserName { get; set; }

        /// <summary>
        /// string.Format prints a null argument as empty. FullName "X" with UniqueUserName "Y"
        /// gives "X (Y)", and a missing unique name gives "X ()".
        /// </summary>
        [LocalizedDisplayName("NAME", NameResourceType = typeof(NameStrings))]
        public string UserDisplayName => string.Format("{0} ({1})", FullName, UniqueUserName);

        [LocalizedDisplayName("DOMAIN_NAME", NameResourceType = typeof(NameStrings))]
        public string DomainName { get; set; }

        [LocalizedDisplayName("UNIQUE_USER_NAME", NameResourceType = typeof(NameStrings))]
        public string UniqueUserName { get; set; }

        /// <summary>
        /// HttpUtility.UrlEncode escapes characters that are unsafe in a URL; for example, a
        /// backslash becomes %5c and a space becomes +.
        /// </summary>
        public string EncodedUniqueUserName => HttpUtility.UrlEncode(UniqueUserName);

        [LocalizedDisplayName("OU_PATH", NameResourceType = typeof(NameStrings))]
        public string OUPath { get; set; }

        [LocalizedDisplayName("STAGING_STATE", NameResourceType = typeof(NameStrings))]
        public SummaryState StagingSummaryState { get; set; }

        [LocalizedDisplayName("STAGING_STATE", NameResourceType = typeof(NameStrings))]
        public string StagingSummaryStateDescription => StagingSummaryState.ToDescription();

        [LocalizedDisplayName("SOFTWARE_STATE", NameResourceType = typeof(NameStrings))]
        public SoftwareState SoftwareSummaryState { get; set; }

        [LocalizedDisplayName("SOFTWARE_STATE", NameResourceType = typeof(NameStrings))]
        public string SoftwareSummaryStateDescription => SoftwareSummaryState.ToDescription();

        [LocalizedDisplayName("WINDOWS_UPDATE_STATE", NameResourceType = typeof(NameStrings))]
        public ComplianceState WindowsUpdateSummaryState { get; set; }

        [LocalizedDisplayName("WINDOWS_UPDATE_STATE", NameResourceType = typeof(NameStrings))]
        public string WindowsUpdateSummaryStateDescription => WindowsUpdateSummaryState.ToDescription();
        
        public List<string> UserADGroups { get; private set; }

        public List<string> PrimaryDevices { get; private set; }

        [LocalizedDisplayName("PRIMARY_DEVICES", NameResourceType = typeof(NameStrings))]
        public int NumberOfPrimaryDevices => PrimaryDevices.Count;

        /// <summary>
        /// True only when the staging state mapped to Unknown; no license data is consulted here.
        /// </summary>
        public bool IsFreeVersion => this.StagingSummaryState == SummaryState.Unknown;

        /// <summary>
        /// Builds a device filter of the form PrimaryUser='name' and encodes it for a URL; a quote
        /// inside the user name is not escaped.
        /// </summary>
        public string PrimaryDeviceFilterEncoded => HttpUtility.UrlEncode(string.Format("{0}='{1}'", DeviceFilterProperty.PrimaryUser, UserName));

        /// <summary>
        /// Only ConvertFromServiceObject sets these. A user built with the constructor leaves all
        /// five at the enum's default value.
        /// </summary>
        public PageActionState ShowPrimaryDevicesActionState { get; private set; }
        public PageActionState EditActionState { get; private set; }
        public PageActionState DetailsActionState { get; private set; }
        public PageActionState InstallSoftwareActionState { get; private set; }
        public PageActionState UninstallSoftwareActionState { get; private set; }

        /// <summary>
        /// Identifies the user by ID and UniqueUserName with type User, the same shape that
        /// UserInfo returns.
        /// </summary>
        public ResourceInfo GetResourceInfo()
        {
            return new ResourceInfo()
            {
                ID = this.ID,
                Name = this.UniqueUserName,
                Type = ResourceType.User
            };
        }

        /// <summary>
        /// The permission results depend on ClaimsPrincipal.Current at call time, so the same
        /// service user converted under two identities can yield different action states.
        /// serviceUser.SummaryState must not be null, because its members are read without a check.
        /// </summary>
        public static User ConvertFromServiceObject(Common.Users.User serviceUser)
        {
            if (serviceUser == null) { throw new ArgumentNullException("serviceUser"); }

            // This action has three outcomes. Without Device_Index access it is Disabled. With
            // that access it is Enabled when at least one primary device name exists, and Inactive
            // otherwise, which includes a null or empty list.
            PageActionState showPrimaryDevicesActionState = PermissionManager.CheckResourceAccess(ClaimsPrincipal.Current, "Device_Index") ?
                                                            (serviceUser.PrimaryDeviceNames != null && serviceUser.PrimaryDeviceNames.Count > 0 ? PageActionState.Enabled : PageActionState.Inactive) : PageActionState.Disabled;
            // Each remaining action is either Enabled or Disabled, from one permission check against
            // the current principal.
            PageActionState detailsActionState = PermissionManager.CheckResourceAccess(ClaimsPrincipal.Current, "User_Index") ? PageActionState.Enabled : PageActionState.Disabled;
            PageActionState editActionState = PermissionManager.CheckResourceAccess(ClaimsPrincipal.Current, "User_Edit") ? PageActionState.Enabled : PageActionState.Disabled;
            PageActionState installSoftwareActionState = PermissionManager.CheckResourceAccess(ClaimsPrincipal.Current, "User_InstallSoftware") ? PageActionState.Enabled : PageActionState.Disabled;
            PageActionState uninstallSoftwareActionState = PermissionManager.CheckResourceAccess(ClaimsPrincipal.Current, "User_UninstallSoftware") ? PageActionState.Enabled : PageActionState.Disabled;

            // ToList gives the page model lists of its own, and a null service list becomes an
            // empty one, so both collections here are non-null.
            return new User()
            {
                ID = serviceUser.ResourceID,
                FullName = serviceUser.FullName,
                UserName = serviceUser.UserName,
                DomainName = serviceUser.DomainName,
                UniqueUserName = serviceUser.UniqueUserName,
                OUPath = serviceUser.OUPath,
                StagingSummaryState = EnumConverter.ConvertToWebpageEnum(serviceUser.SummaryState.StagingSummaryState),
                SoftwareSummaryState = EnumConverter.ConvertToWebpageEnum(serviceUser.SummaryState.SoftwareSummaryState),
                WindowsUpdateSummaryState = EnumConverter.ConvertToWebpageEnum(serviceUser.SummaryState.WindowsUpdateComplianceStateCompany),
                UserADGroups = serviceUser.ADGroups == null ? new List<string>() : serviceUser.ADGroups.ToList(),
                PrimaryDevices = serviceUser.PrimaryDeviceNames == null ? new List<string>() : serviceUser.PrimaryDeviceNames.ToList(),
                ShowPrimaryDevicesActionState = showPrimaryDevicesActionState,
                DetailsActionState = detailsActionState,
                EditActionState = editActionState,
                InstallSoftwareActionState = installSoftwareActionState,
                UninstallSoftwareActionState = uninstallSoftwareActionState
            };
        }

        /// <summary>
        /// Summary states, action states and derived strings are not sent back. A null list is
        /// replaced by an empty one before it reaches the service object.
        /// </summary>
        public Common.Users.User ToServiceObject()
        {
            return new Common.Users.User()
            {
                ResourceID = this.ID,
                FullName = this.FullName,
                UserName = this.UserName,
                DomainName = this.DomainName,
                UniqueUserName = this.UniqueUserName,
                OUPath = this.OUPath,
                ADGroups = this.UserADGroups ?? new List<string>(),
                PrimaryDeviceNames = this.PrimaryDevices ?? new List<string>()
            };
        }
    }
}
