/*
 * Contract for reading and changing software state. Queries keyed by a ResourceInfo or a
 * UserDeviceRelation return collections, while assignment states and collection types are
 * addressed by integer ID.
 */
using System.Collections.Generic;

namespace Velvenor.ZenveVik.Management.Common.Software
{
    public interface ISoftwareManager
    {
        SoftwareStateInfo GetSoftwareState(ResourceInfo resourceInfo);

        void UpdateSoftwareCollections(IEnumerable<SoftwareCollectionAssignment> softwareCollectionAssignments);

        ICollection<UserDeviceRelation> ListUserDeviceRelations(ResourceInfo resourceInfo);

        ICollection<SoftwareDeploymentState> ListSoftwareDeploymentStates(UserDeviceRelation userDeviceRelation);

        /// <summary>
        /// Narrows the deployment-type states for the given relation to one assignment ID and one
        /// enforcement state.
        /// </summary>
        ICollection<SoftwareDeploymentDTState> ListSoftwareDeploymentDTStates(UserDeviceRelation userDeviceRelation, int assignmentID, DeploymentEnforcementState enforcementState);

        ICollection<SoftwareAssignmentState> ListIncompleteSoftwareAssignmentStates(ResourceInfo resourceInfo);

        void DeleteSoftwareAssignmentState(int softwareAssignmentStateID);

        /// <summary>
        /// Takes the same integer ID as DeleteSoftwareAssignmentState, so callers choose between
        /// resetting and removing one assignment state.
        /// </summary>
        void ResetSoftwareAssignmentState(int softwareAssignmentStateID);

        ICollection<SoftwareCollectionType> ListSoftwareCollectionTypes(MemberType memberType);

        SoftwareCollectionType GetSoftwareCollectionType(int softwareCollectionTypeID);

        int AddSoftwareCollectionType(SoftwareCollectionType softwareCollectionType);

        /// <summary>
        /// Update and delete of a collection type report their outcome as a bool, unlike the void
        /// updates elsewhere in this interface.
        /// </summary>
        bool UpdateSoftwareCollectionType(SoftwareCollectionType softwareCollectionType);

        bool DeleteSoftwareCollectionType(int softwareCollectionTypeID);

        /// <summary>
        /// The MemberType argument lets one call list collection infos for either user or device
        /// resources.
        /// </summary>
        ICollection<SoftwareCollectionInfo> ListSoftwareCollectionInfos(MemberType memberType, IEnumerable<ResourceInfo> resourceInfos);
    }
}
