using System.Collections.Generic;

namespace Velvenor.ZenveVik.Management.Webpage.Models.ViewModels
{
    /// <summary>
    /// Opens the software assignment dialog for a resource type, with the resources already
    /// selected in the grid.
    /// </summary>
    public class SoftwareAssignmentConfigurationViewModel
    {
        public ResourceType ResourceType { get; set; }

        public List<int> PreselectedResourceIDs { get; set; }

        public List<IResource> PreselectedResources { get; set; }
    }
}
