/*
 * Forwards software state, collection assignment, user-device relation, deployment state,
 * assignment state and collection type operations to an IWcfSoftwareManager proxy. Each method
 * builds a Func or Action closure over its arguments and hands it to ExecuteFunction or
 * ExecuteAction from AbstractManager, so the remote call runs inside that helper. Void methods use
 * ExecuteAction, and the rest return whatever the proxy returns. Sequence arguments are turned
 * into a List with ToList inside the closure, so the proxy receives a List rather than the
 * caller's sequence.
 */
using System;
using System.Collections.Generic;
using Velvenor.ZenveVik.Management.Common;
using Velvenor.ZenveVik.Management.Common.Software;
using Velvenor.ZenveVik.Management.Wcf;
using System.Linq;

namespace Velvenor.ZenveVik.Management.Client
{
    internal class SoftwareManager : AbstractManager, ISoftwareManager
    {
        private readonly IWcfSoftwareManager manager;

        public SoftwareManager(IWcfSoftwareManager manager)
        {
            this.manager = manager;
        }

        public SoftwareStateInfo GetSoftwareState(ResourceInfo resourceInfo)
        {
            Func<SoftwareStateInfo> wcfFunction = () => manager.GetSoftwareState(resourceInfo);
            return ExecuteFunction(wcfFunction);
        }

        /// <summary>
        /// ToList runs when ExecuteAction invokes the delegate, not on entry to this method. A
        /// deferred LINQ query is therefore evaluated at that moment. Any exception from
        /// enumerating it, including the ArgumentNullException from a null sequence, is raised
        /// inside ExecuteAction.
        /// </summary>
        public void UpdateSoftwareCollections(IEnumerable<SoftwareCollectionAssignment> softwareCollectionAssignments)
        {
            Action wcfAction = () => manager.UpdateSoftwareCollections(softwareCollectionAssignments.ToList());
            ExecuteAction(wcfAction);
        }

        /// <summary>
        /// The UserDeviceRelation values returned here are the input type for the two deployment
        /// state queries that follow.
        /// </summary>
        public ICollection<UserDeviceRelation> ListUserDeviceRelations(ResourceInfo resourceInfo)
        {
            Func<ICollection<UserDeviceRelation>> wcfFunction = () => manager.ListUserDeviceRelations(resourceInfo);
            return ExecuteFunction(wcfFunction);
        }

        public ICollection<SoftwareDeploymentState> ListSoftwareDeploymentStates(UserDeviceRelation userDeviceRelation)
        {
            Func<ICollection<SoftwareDeploymentState>> wcfFunction = () => manager.ListSoftwareDeploymentStates(userDeviceRelation);
            return ExecuteFunction(wcfFunction);
        }

        /// <summary>
        /// All three arguments are captured and forwarded to the proxy in the same order.
        /// </summary>
        public ICollection<SoftwareDeploymentDTState> ListSoftwareDeploymentDTStates(UserDeviceRelation userDeviceRelation, int assignmentID, DeploymentEnforcementState enforcementState)
        {
            Func<ICollection<SoftwareDeploymentDTState>> wcfFunction = () => manager.ListSoftwareDeploymentDTStates(userDeviceRelation, assignmentID, enforcementState);
            return ExecuteFunction(wcfFunction);
        }

        public ICollection<SoftwareAssignmentState> ListIncompleteSoftwareAssignmentStates(ResourceInfo resourceInfo)
        {
            Func<ICollection<SoftwareAssignmentState>> wcfFunction = () => manager.ListIncompleteSoftwareAssignmentStates(resourceInfo);
            return ExecuteFunction(wcfFunction);
        }

        /// <summary>
        /// Delete and Reset return void, so unlike the collection type Update and Delete there is
        /// no bool result for the caller to check.
        /// </summary>
        public void DeleteSoftwareAssignmentState(int softwareAssignmentStateID)
        {
            Action wcfAction = () => manager.DeleteSoftwareAssignmentState(softwareAssignmentStateID);
            ExecuteAction(wcfAction);
        }

        public void ResetSoftwareAssignmentState(int softwareAssignmentStateID)
        {
            Action wcfAction = () => manager.ResetSoftwareAssignmentState(softwareAssignmentStateID);
            ExecuteAction(wcfAction);
        }

        /// <summary>
        /// memberType is forwarded unchanged. The same enum is also passed to
        /// ListSoftwareCollectionInfos below.
        /// </summary>
        public ICollection<SoftwareCollectionType> ListSoftwareCollectionTypes(MemberType memberType)
        {
            Func<ICollection<SoftwareCollectionType>> wcfFunction = () => manager.ListSoftwareCollectionTypes(memberType);
            return ExecuteFunction(wcfFunction);
        }

        public SoftwareCollectionType GetSoftwareCollectionType(int softwareCollectionTypeID)
        {
            Func<SoftwareCollectionType> wcfFunction = () => manager.GetSoftwareCollectionType(softwareCollectionTypeID);
            return ExecuteFunction(wcfFunction);
        }

        /// <summary>
        /// The new collection type's int comes from the proxy unchanged. Update and Delete below
        /// return the proxy's bool.
        /// </summary>
        public int AddSoftwareCollectionType(SoftwareCollectionType softwareCollectionType)
        {
            Func<int> wcfFunction = () => manager.AddSoftwareCollectionType(softwareCollectionType);
            return ExecuteFunction(wcfFunction);
        }

        public bool UpdateSoftwareCollectionType(SoftwareCollectionType softwareCollectionType)
        {
            Func<bool> wcfFunction = () => manager.UpdateSoftwareCollectionType(softwareCollectionType);
            return ExecuteFunction(wcfFunction);
        }

        public bool DeleteSoftwareCollectionType(int softwareCollectionTypeID)
        {
            Func<bool> wcfFunction = () => manager.DeleteSoftwareCollectionType(softwareCollectionTypeID);
            return ExecuteFunction(wcfFunction);
        }

        /// <summary>
        /// resourceInfos is copied with ToList inside the closure, with the same deferred timing as
        /// in UpdateSoftwareCollections. memberType is passed alongside it.
        /// </summary>
        public ICollection<SoftwareCollectionInfo> ListSoftwareCollectionInfos(MemberType memberType, IEnumerable<ResourceInfo> resourceInfos)
        {
            Func<ICollection<SoftwareCollectionInfo>> wcfFunction = () => manager.ListSoftwareCollectionInfos(memberType, resourceInfos.ToList());
            return ExecuteFunction(wcfFunction);
        }
    }
}
