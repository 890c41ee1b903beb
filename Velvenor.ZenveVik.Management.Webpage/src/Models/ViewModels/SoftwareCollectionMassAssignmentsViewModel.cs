using System.Collections.Generic;

namespace Velvenor.ZenveVik.Management.Webpage.Models.ViewModels
{
    /// <summary>
    /// Software to install or uninstall on the members of groups, less the excluded resources.
    /// </summary>
    public class SoftwareCollectionMassAssignmentsViewModel
    {
        public ResourceType ResourceType { get; set; }

        public List<ResourceGroupBase> GroupInfos { get; set; }

        public List<ResourceInfo> ExclusionResourceInfos { get; set; }

        public ICollection<SoftwareCollectionInfo> SoftwareCollections { get; set; }

        public SoftwareAction SoftwareAction { get; set; }
    }
}
