using System.Collections.Generic;

using Velvenor.ZenveVik.Management.Common.Jobs;

namespace Velvenor.ZenveVik.Management.Core
{
  /// <summary>
  /// The persistent job queue. Jobs of one scope are handed to one thread in order; finished jobs
  /// move to the archive.
  /// </summary>
  public interface IJobQueue
  {
    void Enqueue(params AbstractJob[] jobs);

    /// <summary>
    /// Blocks until a job is pending or PulseAll is called.
    /// </summary>
    void Wait();

    /// <summary>
    /// Marks the next block of pending jobs as taken by the thread; null if there is none.
    /// </summary>
    IEnumerable<AbstractJob> NextJobs(string threadID);

    void PulseAll();

    bool SetJobState(JobState state, bool resetThreadID, params AbstractJob[] jobs);

    bool CompleteJob(JobResult jobResult, AbstractJob job);

    ICollection<Job> ListJobs(IEnumerable<int> deviceIDs, IEnumerable<int> permittedUserResourceIDs);

    ICollection<Job> ListArchivedJobs(IEnumerable<int> deviceIDs, IEnumerable<int> permittedUserResourceIDs);

    /// <summary>
    /// Puts jobs left taken by a previous run back to pending.
    /// </summary>
    void Restore();
  }
}
