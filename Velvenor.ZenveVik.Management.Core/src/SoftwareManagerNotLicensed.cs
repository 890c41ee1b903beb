using System.Collections.Generic;
using Velvenor.ZenveVik.Management.Common;
using Velvenor.ZenveVik.Management.Common.Software;

namespace Velvenor.ZenveVik.Management.Core
{
    /// <summary>
    /// Used in place of the real manager when unlicensed. Every call throws LICENSE_EXPIRED before
    /// it touches its arguments, so even null input gives the license error.
    /// </summary>
    public class SoftwareManagerNotLicensed : ISoftwareManager
    {
        public SoftwareStateInfo GetSoftwareState(ResourceInfo resourceInfo)
        {
            throw new EcmServerException("LICENSE_EXPIRED");
        }

        public void UpdateSoftwareCollections(
            IEnumerable<SoftwareCollectionAssignment> softwareCollectionAssignments
        )
        {
            throw new EcmServerException("LICENSE_EXPIRED");
        }

        public ICollection<UserDeviceRelation> ListUserDeviceRelations(ResourceInfo resourceInfo)
        {
            throw new EcmServerException("LICENSE_EXPIRED");
        }

        public ICollection<SoftwareDeploymentState> ListSoftwareDeploymentStates(UserDeviceRelation userDeviceRelation)
        {
            throw new EcmServerException("LICENSE_EXPIRED");
        }

        public ICollection<SoftwareDeploymentDTState> ListSoftwareDeploymentDTStates(UserDeviceRelation userDeviceRelation, int assignmentID, DeploymentEnforcementState enforcementState)
        {
            throw new EcmServerException("LICENSE_EXPIRED");            
        }

        public ICollection<SoftwareAssignmentState> ListIncompleteSoftwareAssignmentStates(ResourceInfo resourceInfo)
        {
            throw new EcmServerException("LICENSE_EXPIRED");
        }

        public void DeleteSoftwareAssignmentState(int softwareAssignmentStateID)
        {
            throw new EcmServerException("LICENSE_EXPIRED");
        }

        public void ResetSoftwareAssignmentState(int softwareAssignmentStateID)
        {
            throw new EcmServerException("LICENSE_EXPIRED");
        }

        public ICollection<SoftwareCollectionType> ListSoftwareCollectionTypes(MemberType memberType)
        {
            throw new EcmServerException("LICENSE_EXPIRED");
        }

        public SoftwareCollectionType GetSoftwareCollectionType(int softwareCollectionTypeID)
        {
            throw new EcmServerException("LICENSE_EXPIRED");
        }

        public int AddSoftwareCollectionType(SoftwareCollectionType softwareCollectionType)
        {
            throw new EcmServerException("LICENSE_EXPIRED");
        }

        public bool UpdateSoftwareCollectionType(SoftwareCollectionType softwareCollectionType)
        {
            throw new EcmServerException("LICENSE_EXPIRED");
        }

        public bool DeleteSoftwareCollectionType(int softwareCollectionTypeID)
        {
            throw new EcmServerException("LICENSE_EXPIRED");
        }

        public ICollection<SoftwareCollectionInfo> ListSoftwareCollectionInfos(MemberType memberType, IEnumerable<ResourceInfo> resourceInfos)
        {
            throw new EcmServerException("LICENSE_EXPIRED");
        }
    }
}
