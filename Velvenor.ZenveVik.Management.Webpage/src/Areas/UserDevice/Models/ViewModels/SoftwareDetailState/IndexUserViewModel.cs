using System.Collections.Generic;
using Velvenor.ZenveVik.Management.Webpage.Models;

namespace Velvenor.ZenveVik.Management.Webpage.Areas.UserDevice.Models.ViewModels.SoftwareDetailState
{
    /// <summary>
    /// Software state page of a user: the user and its relations to devices.
    /// </summary>
    public class IndexUserViewModel
    {
        public IndexUserViewModel(User user, ICollection<UserDeviceRelation> userDeviceRelations)
        {
            User = user;
            UserDeviceRelations = userDeviceRelations;
        }

        public User User { get; private set; }

        public ICollection<UserDeviceRelation> UserDeviceRelations { get; private set; }
    }
}
