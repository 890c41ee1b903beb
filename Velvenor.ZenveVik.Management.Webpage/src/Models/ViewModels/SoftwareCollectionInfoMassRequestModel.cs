using System.Collections.Generic;

namespace Velvenor.ZenveVik.Management.Webpage.Models.ViewModels
{
    /// <summary>
    /// As SoftwareCollectionInfoRequestModel, for the members of groups less the excluded
    /// resources.
    /// </summary>
    public class SoftwareCollectionInfoMassRequestModel
    {
        public List<ResourceGroupBase> GroupInfos { get; set; }

        public List<ResourceInfo> ExclusionResourceInfos { get; set; }

        public SoftwareAction SoftwareAction { get; set; }

        public string SoftwareLabel { get; set; }

        public ResourceAllocationState? ResourceAllocationState { get; set; }
    }
}
