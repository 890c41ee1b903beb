using Velvenor.ZenveVik.Management.Webpage.Models;

namespace Velvenor.ZenveVik.Management.Webpage.Areas.UserDevice.Models.ViewModels.SoftwareDetailState
{
    /// <summary>
    /// Asks for the deployment type states of one application assignment on a user-device
    /// relation, in the application's enforcement state.
    /// </summary>
    public class DeploymentTypeStateRequestModel
    {
        public UserDeviceRelation UserDeviceRelation { get; set; }

        public int ApplicationAssignmentID { get; set; }

        public DeploymentEnforcementState ApplicationEnforcementState { get; set; }
    }
}
