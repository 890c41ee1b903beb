/*
 * Declares the software manager's internal contract: a disposable component with a settable
 * Enabled flag, a new-job event and a CompleteJob entry point. Per-device state deletion runs in a
 * caller's ZenveVikEntities context, and state, deployment and assignment queries take the
 * caller's WindowsIdentity. It also manages software collection types. Its type and info queries
 * share their signatures with the two reader interfaces, so one implementation can serve all three
 * roles.
 */
using System;
using System.Collections.Generic;
using System.Security.Principal;

using Velvenor.ZenveVik.Management.Common;
using Velvenor.ZenveVik.Management.Common.Jobs;
using Velvenor.ZenveVik.Management.Common.Permissions;
using Velvenor.ZenveVik.Management.Common.Software;
using Velvenor.ZenveVik.Management.DataAccess;
using UserDeviceRelation = Velvenor.ZenveVik.Management.Common.Software.UserDeviceRelation;
using SoftwareDeploymentState = Velvenor.ZenveVik.Management.Common.Software.SoftwareDeploymentState;
using SoftwareAssignmentState = Velvenor.ZenveVik.Management.Common.Software.SoftwareAssignmentState;
using SoftwareCollectionType = Velvenor.ZenveVik.Management.Common.Software.SoftwareCollectionType;

namespace Velvenor.ZenveVik.Management.Core
{
  public interface ISoftwareManagerInternal : IDisposable, ISoftwareCollectionTypeReader
  {
    event NewJobHandler OnNewJob;

    bool Enabled { get; set; }

    /// <summary>
    /// Takes the caller's ZenveVikEntities context rather than one the manager owns, so the caller
    /// decides which context the deletion runs in.
    /// </summary>
    void DeleteState(int deviceID, ZenveVikEntities context);

    /// <summary>
    /// Matches the JobCompletedHandler delegate signature, so this method can be attached directly
    /// as a handler for IWorkerThreadPool.OnJobCompleted.
    /// </summary>
    void CompleteJob(JobResult jobResult, AbstractJob job);

    SoftwareSummaryState CreateSoftwareSummaryState(int deploymentState, int assignmentState);

    SoftwareStateInfo GetSoftwareState(ResourceInfo resourceInfo, WindowsIdentity identity);

    void UpdateSoftwareCollections(IEnumerable<SoftwareCollectionAssignment> softwareCollectionAssignments, WindowsIdentity identity);

    ICollection<UserDeviceRelation> ListUserDeviceRelations(ResourceInfo resourceInfo, WindowsIdentity identity);

    ICollection<SoftwareDeploymentState> ListSoftwareDeploymentStates(UserDeviceRelation userDeviceRelation, WindowsIdentity identity);

    ICollection<SoftwareDeploymentDTState> ListSoftwareDeploymentDTStates(UserDeviceRelation userDeviceRelation, int assignmentID, DeploymentEnforcementState enforcementState, WindowsIdentity identity);

    ICollection<SoftwareAssignmentState> ListIncompleteSoftwareAssignmentStates(ResourceInfo resourceInfo, WindowsIdentity identity);

    SoftwareAssignmentState GetSoftwareAssignmentState(int softwareAssignmentStateID);

    void DeleteSoftwareAssignmentState(int softwareAssignmentStateID, WindowsIdentity identity);

    void ResetSoftwareAssignmentState(int softwareAssignmentStateID, WindowsIdentity identity);

    /// <summary>
    /// Repeats the signature inherited from ISoftwareCollectionTypeReader. One public method with
    /// this signature in an implementing class satisfies both declarations.
    /// </summary>
    ICollection<SoftwareCollectionType> ListSoftwareCollectionTypes(IEnumerable<ProfileSoftwareCollectionTypeAccessItem> accessItems, MemberType memberType);

    SoftwareCollectionType GetSoftwareCollectionType(int softwareCollectionTypeID);

    int AddSoftwareCollectionType(SoftwareCollectionType softwareCollectionType);

    bool UpdateSoftwareCollectionType(SoftwareCollectionType softwareCollectionType);

    bool DeleteSoftwareCollectionType(int softwareCollectionTypeID);

    /// <summary>
    /// Has the same signature as ISoftwareCollectionInfoReader.ListSoftwareCollectionInfos,
    /// although this interface does not inherit that reader.
    /// </summary>
    ICollection<SoftwareCollectionInfo> ListSoftwareCollectionInfos(IEnumerable<ProfileSoftwareCollectionTypeAccessItem> accessItems, MemberType memberType, IEnumerable<ResourceInfo> resourceInfos);
  }
}
