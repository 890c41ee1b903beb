/*
 * Declares the staging manager's internal contract together with shared job plumbing. That
 * plumbing covers staging state values, delegates for new, started and completed jobs, and the
 * worker pool surface that raises the started and completed events.
 */
using System;
using System.Collections.Generic;

using Velvenor.ZenveVik.Management.Common;
using Velvenor.ZenveVik.Management.Common.Jobs;
using Velvenor.ZenveVik.Management.Common.Staging;
using Velvenor.ZenveVik.Management.DataAccess;

namespace Velvenor.ZenveVik.Management.Core
{
  public interface IStagingManagerInternal : IDisposable
  {
    event NewJobHandler OnNewJob;

    bool Enabled { get; set; }

    void AddStateForNewDevice(int deviceID, ZenveVikEntities context);

    void ResetState(int deviceID, ZenveVikEntities context);

    void DeleteState(int deviceID, ZenveVikEntities context);

    void CompleteJob(JobResult jobResult, AbstractJob job);

    StagingSummaryState CreateStagingSummaryState(Nullable<int> errorClass, int state);

    StagingStateInfo GetStagingState(int deviceID);

    ICollection<StagingSequenceStep> ListStagingSequenceSteps(int deviceID);

    void StageDevices(IEnumerable<int> deviceIDs, bool clearPxe, bool removeFromUninstallCollection, string userName);

    void ConfirmStagingStates(IEnumerable<int> deviceIDs, string userName);
  }

  /// <summary>
  /// Because of params, a raiser may pass any number of jobs, including none, and each handler
  /// receives them as one array.
  /// </summary>
  public delegate void NewJobHandler(params AbstractJob[] jobs);

  /// <summary>
  /// The base members run from None (0) to WaitingForCollectionMembership (8). Every later name is
  /// an alias that shares a base value; for example, StagingFailed equals Failed, which is 5.
  /// Because of this, ToString on an aliased value may return either name.
  /// </summary>
  public enum StagingState
  {
    None,
    WaitingStageJob,
    ReadyToStage,
    Running,
    Staged,
    Failed,
    WaitingCleanup,
    CleanedUp,
    WaitingForCollectionMembership,
    NotStaged = None,
    AddingDeviceToCollection = WaitingStageJob,
    WaitingForStaging = ReadyToStage,
    StagingDevice = Running,
    StagingFailed = Failed,
    RemovingDeviceFromCollection = WaitingCleanup
  }

  /// <summary>
  /// Has the same signature as CompleteJob on the staging and software managers, so those methods
  /// can subscribe to OnJobCompleted directly.
  /// </summary>
  internal delegate void JobCompletedHandler(JobResult jobResult, AbstractJob job);

  public delegate void JobStartedHandler(AbstractJob job);

  internal interface IWorkerThreadPool
  {
    int NumThreads { get; }

    WorkerThreadPoolState State { get; }

    event JobStartedHandler OnJobStarted;

    event JobCompletedHandler OnJobCompleted;
  }
}
