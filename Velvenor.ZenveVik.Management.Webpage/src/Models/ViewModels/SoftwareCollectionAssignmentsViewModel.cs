using System.Collections.Generic;

namespace Velvenor.ZenveVik.Management.Webpage.Models.ViewModels
{
    /// <summary>
    /// Software to install or uninstall on chosen resources; every resource gets every collection.
    /// </summary>
    public class SoftwareCollectionAssignmentsViewModel
    {
        public ICollection<ResourceInfo> ResourceInfos { get; set; }

        public ICollection<SoftwareCollectionInfo> SoftwareCollections { get; set; }

        public SoftwareAction SoftwareAction { get; set; }
    }
}
