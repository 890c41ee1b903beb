/*
 * Declares the WCF contract for software state: per-resource software state, user-device
 * relations, deployment and deployment-type states, incomplete assignment states that can be
 * deleted or reset, software collection types, and collection infos. Many reads are keyed by a
 * ResourceInfo or UserDeviceRelation object rather than an ID. The relations returned by
 * ListUserDeviceRelations have the type that both deployment-state calls accept.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using Velvenor.ZenveVik.Management.Common;
using Velvenor.ZenveVik.Management.Common.Users;
using Velvenor.ZenveVik.Management.Common.Permissions;
using Velvenor.ZenveVik.Management.Common.Software;

namespace Velvenor.ZenveVik.Management.Wcf
{
    [ServiceContract]
    public interface IWcfSoftwareManager
    {
        [OperationContract(Action = "GetSoftwareState")]
        [FaultContract(typeof(WcfFaultMessage))]
        SoftwareStateInfo GetSoftwareState(ResourceInfo resourceInfo);

        /// <summary>
        /// This call sends a batch of assignments in one request and returns nothing, so a failure
        /// comes back as a single fault for the whole call.
        /// </summary>
        [OperationContract(Action = "UpdateSoftwareCollections")]
        [FaultContract(typeof(WcfFaultMessage))]
        void UpdateSoftwareCollections(IEnumerable<SoftwareCollectionAssignment> softwareCollectionAssignments);

        [OperationContract(Action = "ListUserDeviceRelations")]
        [FaultContract(typeof(WcfFaultMessage))]
        ICollection<UserDeviceRelation> ListUserDeviceRelations(ResourceInfo resourceInfo);

        [OperationContract(Action = "ListSoftwareDeploymentStates")]
        [FaultContract(typeof(WcfFaultMessage))]
        ICollection<SoftwareDeploymentState> ListSoftwareDeploymentStates(UserDeviceRelation userDeviceRelation);

        /// <summary>
        /// It narrows the relation further by an assignment ID and a DeploymentEnforcementState.
        /// </summary>
        [OperationContract(Action = "ListSoftwareDeploymentDTStates")]
        [FaultContract(typeof(WcfFaultMessage))]
        ICollection<SoftwareDeploymentDTState> ListSoftwareDeploymentDTStates(UserDeviceRelation userDeviceRelation, int assignmentID,
            DeploymentEnforcementState enforcementState);

        [OperationContract(Action = "ListIncompleteSoftwareAssignmentStates")]
        [FaultContract(typeof(WcfFaultMessage))]
        ICollection<SoftwareAssignmentState> ListIncompleteSoftwareAssignmentStates(ResourceInfo resourceInfo);

        /// <summary>
        /// Delete and reset both address an assignment state by its numeric ID rather than by
        /// passing the object.
        /// </summary>
        [OperationContract(Action = "DeleteSoftwareAssignmentState")]
        [FaultContract(typeof(WcfFaultMessage))]
        void DeleteSoftwareAssignmentState(int softwareAssignmentStateID);

        [OperationContract(Action = "ResetSoftwareAssignmentState")]
        [FaultContract(typeof(WcfFaultMessage))]
        void ResetSoftwareAssignmentState(int softwareAssignmentStateID);

        /// <summary>
        /// MemberType filters which collection types are listed.
        /// </summary>
        [OperationContract(Action = "ListSoftwareCollectionTypes")]
        [FaultContract(typeof(WcfFaultMessage))]
        ICollection<SoftwareCollectionType> ListSoftwareCollectionTypes(MemberType memberType);

        [OperationContract(Action = "GetSoftwareCollectionType")]
        [FaultContract(typeof(WcfFaultMessage))]
        SoftwareCollectionType GetSoftwareCollectionType(int softwareCollectionTypeID);

        [OperationContract(Action = "AddSoftwareCollectionType")]
        [FaultContract(typeof(WcfFaultMessage))]
        int AddSoftwareCollectionType(SoftwareCollectionType softwareCollectionType);

        [OperationContract(Action = "UpdateSoftwareCollectionType")]
        [FaultContract(typeof(WcfFaultMessage))]
        bool UpdateSoftwareCollectionType(SoftwareCollectionType softwareCollectionType);

        [OperationContract(Action = "DeleteSoftwareCollectionType")]
        [FaultContract(typeof(WcfFaultMessage))]
        bool DeleteSoftwareCollectionType(int softwareCollectionTypeID);

        /// <summary>
        /// It uses the same MemberType filter as ListSoftwareCollectionTypes, but takes a set of
        /// resources in a single request.
        /// </summary>
        [OperationContract(Action = "ListSoftwareCollectionInfos")]
        [FaultContract(typeof(WcfFaultMessage))]
        ICollection<SoftwareCollectionInfo> ListSoftwareCollectionInfos(MemberType memberType, IEnumerable<ResourceInfo> resourceInfos);
    }
}
