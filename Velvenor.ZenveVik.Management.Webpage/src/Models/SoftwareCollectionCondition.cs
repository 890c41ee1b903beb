/*
 * Converts one software collection condition, a pattern plus a device-member or user-member
 * choice, between the service's flag enum and two checkboxes on the web page. The checkboxes are
 * read from the flags on load and merged back into flags on save. Each loaded condition gets a
 * fresh Guid.
 */
using Velvenor.ZenveVik.Management.Common.Permissions;
using Velvenor.ZenveVik.Management.Lang;
using Velvenor.ZenveVik.Management.Lang.Resources;
using System;
using System.ComponentModel.DataAnnotations;

namespace Velvenor.ZenveVik.Management.Webpage.Models
{
    public class SoftwareCollectionCondition
    {
        public SoftwareCollectionCondition() { }

        public int ID { get; set; }
        /// <summary>
        /// Generated anew on every load and never sent to the service, so it identifies a condition
        /// only within one page's data.
        /// </summary>
        public Guid Guid { get; set; }

        /// <summary>
        /// Both checkboxes carry the same group key, CollectionTypeGroup, so the attribute
        /// validates them as one group.
        /// </summary>
        [CheckAtLeastOneOfGroupAttribute("CollectionTypeGroup", ErrorMessageResourceName = "REQUIRED", ErrorMessageResourceType = typeof(ValidationStrings))]
        [LocalizedDisplayName("IS_DEVICE_COLECTION", NameResourceType = typeof(NameStrings))]
        public bool IsDeviceCollection { get; set; }

        [CheckAtLeastOneOfGroupAttribute("CollectionTypeGroup", ErrorMessageResourceName = "REQUIRED", ErrorMessageResourceType = typeof(ValidationStrings))]
        [LocalizedDisplayName("IS_USER_COLLECTION", NameResourceType = typeof(NameStrings))]
        public bool IsUserCollection { get; set; }

        [Required(ErrorMessageResourceName = "REQUIRED", ErrorMessageResourceType = typeof(ValidationStrings))]
        [StringLength(2000, ErrorMessageResourceName = "MAX_LENGTH", ErrorMessageResourceType = typeof(ValidationStrings))]
        [LocalizedDisplayName("PATTERN", NameResourceType = typeof(NameStrings))]
        public string Pattern { get; set; }

        public static SoftwareCollectionCondition ConvertFromServiceObject(Velvenor.ZenveVik.Management.Common.Permissions.SoftwareCollectionCondition serviceCondition)
        {
            var result = new SoftwareCollectionCondition
            {
                ID = serviceCondition.ID,
                Pattern = serviceCondition.Pattern,
                IsDeviceCollection = serviceCondition.MemberTypeFlags.HasFlag(MemberTypeFlags.Device),
                IsUserCollection = serviceCondition.MemberTypeFlags.HasFlag(MemberTypeFlags.User),
                Guid = Guid.NewGuid()
            };
            return result;
        }

        public Velvenor.ZenveVik.Management.Common.Permissions.SoftwareCollectionCondition ConvertToServiceObject()
        {
            // Device checked alone gives Device; Device and User checked give Device|User; Device
            // unchecked gives User, whatever IsUserCollection holds, including when both boxes are
            // unchecked.
            MemberTypeFlags flags = MemberTypeFlags.Device;
            if (!IsDeviceCollection)
                flags = MemberTypeFlags.User;
            else if (IsUserCollection)
                flags |= MemberTypeFlags.User;

            var result = new Velvenor.ZenveVik.Management.Common.Permissions.SoftwareCollectionCondition
            {
                ID = this.ID,
                Pattern = this.Pattern,
                MemberTypeFlags = flags,
            };
            return result;
        }
    }
}
