using System.Collections.Generic;
using Velvenor.ZenveVik.Management.Webpage.Models;

namespace Velvenor.ZenveVik.Management.Webpage.Areas.UserDevice.Models.ViewModels.SoftwareDetailState
{
    /// <summary>
    /// Software state page of a device: the device and its relations to users.
    /// </summary>
    public class IndexDeviceViewModel
    {
        public IndexDeviceViewModel(DeviceInfo device, ICollection<UserDeviceRelation> userDeviceRelations)
        {
            Device = device;
            UserDeviceRelations = userDeviceRelations;
        }

        public DeviceInfo Device { get; private set; }

        public ICollection<UserDeviceRelation> UserDeviceRelations { get; private set; }
    }
}
