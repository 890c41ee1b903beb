using System.Linq;
using Velvenor.ZenveVik.Management.Lang;
using Velvenor.ZenveVik.Management.Lang.Resources;

namespace Velvenor.ZenveVik.Management.Webpage.Models
{
    /// <summary>
    /// Software that can be assigned: its key, label, collections and how far the chosen resources
    /// already have it. The key is the key parts joined without separator, as the server builds it;
    /// the display name joins them with blanks.
    /// </summary>
    public class SoftwareCollectionInfo
    {
        public SoftwareCollectionInfo()
        {
        }

        public string SoftwareKey { get; set; }

        [LocalizedDisplayName("SOFTWARE_KEY_DISPLAY_NAME", NameResourceType = typeof(NameStrings))]
        public string SoftwareKeyDisplayName { get; set; }

        [LocalizedDisplayName("SOFTWARE_LABEL", NameResourceType = typeof(NameStrings))]
        public string SoftwareLabel { get; set; }

        [LocalizedDisplayName("MEMBER_TYPE", NameResourceType = typeof(NameStrings))]
        public MemberType MemberType { get; set; }

        public string InstallCollectionID { get; set; }

        public string UninstallCollectionID { get; set; }

        [LocalizedDisplayName("INSTALL_RESOURCE_ALLOCATION_STATE", NameResourceType = typeof(NameStrings))]
        public ResourceAllocationState InstallResourceAllocationState { get; set; }

        public static SoftwareCollectionInfo ConvertFromServiceObject(Common.Software.SoftwareCollectionInfo serviceObject)
        {
            return new SoftwareCollectionInfo
            {
                SoftwareKey = string.Concat(serviceObject.SoftwareKeyItems ?? Enumerable.Empty<string>()),
                SoftwareKeyDisplayName = serviceObject.SoftwareKeyDisplayName,
                SoftwareLabel = serviceObject.SoftwareCollectionType.SoftwareLabel,
                MemberType = EnumConverter.ConvertToWebpageEnum(serviceObject.SoftwareCollectionType.MemberType),
                InstallCollectionID = serviceObject.InstallCollectionID,
                UninstallCollectionID = serviceObject.UninstallCollectionID,
                InstallResourceAllocationState = EnumConverter.ConvertToWebpageEnum(serviceObject.InstallResourceAllocationState)
            };
        }
    }
}
