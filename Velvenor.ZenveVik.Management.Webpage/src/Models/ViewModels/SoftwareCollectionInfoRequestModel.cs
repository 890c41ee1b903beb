using System.Collections.Generic;

namespace Velvenor.ZenveVik.Management.Webpage.Models.ViewModels
{
    /// <summary>
    /// Asks for the software of the chosen resources, narrowed to one label and allocation state.
    /// </summary>
    public class SoftwareCollectionInfoRequestModel
    {
        public List<ResourceInfo> ResourceInfos { get; set; }

        public SoftwareAction SoftwareAction { get; set; }

        public string SoftwareLabel { get; set; }

        public ResourceAllocationState? ResourceAllocationState { get; set; }
    }
}
