using System.Collections.Generic;

namespace Velvenor.ZenveVik.Management.Webpage.Areas.UserDevice.Models.ViewModels.SoftwareDetailState
{
    /// <summary>
    /// One tab per deployment type, each holding its rendered state view.
    /// </summary>
    public class DeploymentTypeStateTabStripViewModel
    {
        public DeploymentTypeStateTabStripViewModel()
        {
            Tabs = new List<DeploymentTypeStateTabItemViewModel>();
        }

        public List<DeploymentTypeStateTabItemViewModel> Tabs { get; private set; }
    }
}
