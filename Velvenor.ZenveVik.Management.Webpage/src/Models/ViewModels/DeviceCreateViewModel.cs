using System.Collections.Generic;
using System.Web.Mvc;
using Kendo.Mvc.UI;

namespace Velvenor.ZenveVik.Management.Webpage.Models.ViewModels
{
    /// <summary>
    /// The create and edit device pages: the device, the device types to choose from and, when an
    /// available device is integrated, that device and its network controllers.
    /// </summary>
    public class DeviceCreateViewModel
    {
        public CreateMode CreateMode { get; set; }

        public ICollection<DeviceTypeInfo> DeviceTypes { get; set; }

        public Device Device { get; set; }

        public AvailableDevice AvailableDevice { get; set; }

        public IEnumerable<SelectListItem> NetworkControllers { get; set; }

        public bool StageAfterCreation { get; set; }

        public ICollection<TreeViewItemModel> DeviceGroupCompliance { get; set; }
    }
}
