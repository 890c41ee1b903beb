/*
 * Declares queries for application deployment states, for user-device relations looked up by
 * device or user name, and for software deployment states per device.
 */
using System.Collections.Generic;

namespace Velvenor.ZenveVik.Management.Sccm
{
    public interface ISccmSoftwareManager
    {
        ICollection<ApplicationDeploymentStateItem> ListApplicationDeploymentStates();

        ICollection<UserDeviceRelationItem> ListUserDeviceRelationsByDeviceName(string deviceName);
        ICollection<UserDeviceRelationItem> ListUserDeviceRelationsByUserName(string userName);
        ICollection<SoftwareDeploymentDetailStateItem> ListSoftwareDeploymentDetailStates(string deviceName);
        /// <summary>
        /// This overload narrows the detail states by user name and by whether the relation is
        /// primary.
        /// </summary>
        ICollection<SoftwareDeploymentDetailStateItem> ListSoftwareDeploymentDetailStates(string deviceName, string userName, bool isPrimaryRelation);
        /// <summary>
        /// Returns deployment-type states for one assignment, given by its integer ID, for a device
        /// and user pair.
        /// </summary>
        ICollection<SoftwareDeploymentDTStateItem> ListSoftwareDeploymentDTStates(string deviceName, string userName, int assignmentID);
    }
}
