/*
 * Keeps a job queue in two database tables: Enqueue stores jobs as pending rows with JSON data,
 * consumers block in Wait, take batches with NextJobs, update rows with SetJobState and finish
 * with CompleteJob, which moves the row into the archive table. One monitor object links the
 * threads. Enqueue and PulseAll wake threads sleeping in Wait, and NextJobs holds the same lock
 * while it selects, marks and saves rows, so two callers on this instance do not take the same
 * rows. Selection skips any scope that already has a row in state 1, 2 or 4 and ranks the rest by
 * job type rules. Restore returns rows left in states 1 and 2 to pending, and the two list methods
 * read active or archived rows filtered by permitted device and user resource IDs.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using log4net;
using Velvenor.ZenveVik.Management.Common;
using Velvenor.ZenveVik.Management.Common.Jobs;
using Velvenor.ZenveVik.Management.DataAccess;
using Newtonsoft.Json;

namespace Velvenor.ZenveVik.Management.Core
{
    internal class JobQueue : IJobQueue
    {
        #region Constants and Fields

        private static readonly ILog Log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Used only as the count for the last fallback in NextPendingJobs. The earlier rules
        /// return every pending row of one scope, whatever this value is.
        /// </summary>
        private readonly int dequeueBlockSize;
        private readonly string dbConnection;
        /// <summary>
        /// Shared monitor for Enqueue, Wait, PulseAll and NextJobs. Monitor.Wait and
        /// Monitor.PulseAll need the caller to hold it, so every pulse and wait here happens inside
        /// a lock on this object.
        /// </summary>
        private readonly object queueLock = new object();

        #endregion

        #region Constructors

        public JobQueue(string dbConnection)
        {
            if (dbConnection == null) throw new ArgumentNullException("dbConnection");
            this.dbConnection = dbConnection;
            this.dequeueBlockSize = 3;
        }
        #endregion

        /// <summary>
        /// Turns a stored row into the matching AbstractJob subclass. The integer JobType chooses
        /// which type the JobData JSON is read as, and every branch passes the same row fields in
        /// the same order, plus the resource read below.
        /// </summary>
        private static AbstractJob CreateJob(DataAccess.Job jobEntity)
        {
            var jobType = (JobType) jobEntity.JobType;
            // This runs before the try, so a bad AllocatedResource string escapes with its own
            // exception and is not logged here. NextJobs still catches it and archives the row.
            var allocatedResource = JsonConvert.DeserializeObject<ResourceInfo>(jobEntity.AllocatedResource);
            try
            {
                switch (jobType)
                {
                    case JobType.DeleteDevice:
                        var deleteDeviceJobData = JsonConvert.DeserializeObject<DeleteDeviceJobData>(jobEntity.JobData);
                        return new DeleteDeviceJob(jobEntity.ID, jobEntity.ScopeID, jobEntity.TransactionID, jobEntity.UserName, jobEntity.CreationTime, deleteDeviceJobData, jobEntity.CommandAfterSuccessJob, allocatedResource);
                    case JobType.AddDevice:
                        var addDeviceJobData = JsonConvert.DeserializeObject<AddDeviceJobData>(jobEntity.JobData);
                        return new AddDeviceJob(jobEntity.ID, jobEntity.ScopeID, jobEntity.TransactionID, jobEntity.UserName, jobEntity.CreationTime, addDeviceJobData, jobEntity.CommandAfterSuccessJob, allocatedResource);
                    case JobType.ModifyMacGuidDevice:
                        var modifyMacGuidDeviceJobData = JsonConvert.DeserializeObject<ModifyMacGuidDeviceJobData>(jobEntity.JobData);
                        return new ModifyMacGuidDeviceJob(jobEntity.ID, jobEntity.ScopeID, jobEntity.TransactionID, jobEntity.UserName, jobEntity.CreationTime, modifyMacGuidDeviceJobData, jobEntity.CommandAfterSuccessJob, allocatedResource);
                    case JobType.ReplaceDevice:
                        var replaceDeviceJobData = JsonConvert.DeserializeObject<ReplaceDeviceJobData>(jobEntity.JobData);
                        return new ReplaceDeviceJob(jobEntity.ID, jobEntity.ScopeID, jobEntity.TransactionID, jobEntity.UserName, jobEntity.CreationTime, replaceDeviceJobData, jobEntity.CommandAfterSuccessJob, allocatedResource);
                    case JobType.UpdateDevice:
                        var updateDeviceJobData = JsonConvert.DeserializeObject<UpdateDeviceJobData>(jobEntity.JobData);
                        return new UpdateDeviceJob(jobEntity.ID, jobEntity.ScopeID, jobEntity.TransactionID, jobEntity.UserName, jobEntity.CreationTime, updateDeviceJobData, jobEntity.CommandAfterSuccessJob, allocatedResource);
                    case JobType.ApplyConfigDevice:
                        var applyConfigDeviceJobData = JsonConvert.DeserializeObject<ApplyConfigDeviceJobData>(jobEntity.JobData);
                        return new ApplyConfigDeviceJob(jobEntity.ID, jobEntity.ScopeID, jobEntity.TransactionID, jobEntity.UserName, jobEntity.CreationTime, applyConfigDeviceJobData, jobEntity.CommandAfterSuccessJob, allocatedResource);
                    case JobType.StageDevice:
                        var enableDeviceJobData = JsonConvert.DeserializeObject<StageDeviceJobData>(jobEntity.JobData);
                        return new StageDeviceJob(jobEntity.ID, jobEntity.ScopeID, jobEntity.TransactionID, jobEntity.UserName, jobEntity.CreationTime, enableDeviceJobData, jobEntity.CommandAfterSuccessJob, allocatedResource);
                    case JobType.DeleteDeviceFromCollection:
                        var deleteDeviceFromCollectionJobData = JsonConvert.DeserializeObject<DeleteDeviceFromCollectionJobData>(jobEntity.JobData);
                        return new DeleteDeviceFromCollectionJob(jobEntity.ID, jobEntity.ScopeID, jobEntity.TransactionID, jobEntity.UserName, jobEntity.CreationTime, deleteDeviceFromCollectionJobData, jobEntity.CommandAfterSuccessJob, allocatedResource);
                    case JobType.CollectionAssignment:
                        var installSoftwareJobData = JsonConvert.DeserializeObject<CollectionAssignmentJobData>(jobEntity.JobData);
                        return new CollectionAssignmentJob(jobEntity.ID, jobEntity.ScopeID, jobEntity.TransactionID, jobEntity.UserName, jobEntity.CreationTime, installSoftwareJobData, jobEntity.CommandAfterSuccessJob, allocatedResource);
                    case JobType.CollectionUserAssignment:
                        var collectionUserAssignmentJobData = JsonConvert.DeserializeObject<CollectionUserAssignmentJobData>(jobEntity.JobData);
                        return new CollectionUserAssignmentJob(jobEntity.ID, jobEntity.ScopeID, jobEntity.TransactionID, jobEntity.UserName, jobEntity.CreationTime, collectionUserAssignmentJobData, jobEntity.CommandAfterSuccessJob, allocatedResource);
                    default:
                        // A stored number with no case ends up here. The catch below logs it and
                        // rethrows, so NextJobs archives the row like any other unreadable row.
                        throw new ArgumentException(string.Format("Unknown JobType '{0}'", jobType));
                }
            }
            catch (Exception ex)
            {
                Log.Error("CreateJob failed", ex);
                // The original exception is logged and replaced by one without a message. The
                // caller in NextJobs catches it and archives the row.
                throw new Exception();
            }
        }

        

        /// <summary>
        /// Builds one query: rows in state 0 whose ScopeID has no row in state 1, 2 or 4. Because
        /// blockedDeviceIDs stays an IQueryable, Contains becomes part of the same SQL. Example:
        /// scope 7 has one row in state 1 and two rows in state 0. Neither pending row is returned
        /// until the state 1 row leaves those states.
        /// </summary>
        private static IList<DataAccess.Job> ListPendingJobs(ZenveVikEntities context)
        {
            
            var pendingJobs = context.Job.Where(x => x.State == 0); //JobState.Pending
            //Find already queued deviceIDs
            var blockedDeviceIDs = context.Job.Where(x => x.State == 1 || x.State == 2 || x.State == 4).Select(x => x.ScopeID).Distinct();

            //Never dequeue pending jobs for devices that are already scheduled
            return pendingJobs.Where(x => !blockedDeviceIDs.Contains(x.ScopeID)).ToList();
        }

        /// <summary>
        /// The rules are tried in order, and the first that finds a row decides the batch. Only the
        /// final fallback applies count, so rules 1 to 5 return all rows of a single scope, which
        /// can be more or fewer than count.
        /// </summary>
        private static IList<DataAccess.Job> NextPendingJobs(IList<DataAccess.Job> pendingJobs, int count)
        {
            // An empty result makes NextJobs return null, because its Any check fails.
            if (pendingJobs == null || !pendingJobs.Any()) return new List<DataAccess.Job>();
            //Rule 1 - DeleteDevice jobs always returned first
            var firstDeleteDeviceJob = pendingJobs.Where(x => x.JobType == (int)JobType.DeleteDevice).OrderBy(x => x.CreationTime).FirstOrDefault();
            if (firstDeleteDeviceJob != null)
            {
                // Every pending row of that scope comes back ordered by the integer JobType, then
                // by creation time. The row with the lowest type value therefore goes first, and
                // that is not necessarily the DeleteDevice row.
                return pendingJobs.Where(x => x.ScopeID == firstDeleteDeviceJob.ScopeID).OrderBy(x => x.JobType).ThenBy(x => x.CreationTime).ToList();
            }
            //Rule 2 - StageDevice with jobs always returned first
            var firstStageDeviceJob = pendingJobs.Where(x => x.JobType == (int)JobType.StageDevice).OrderBy(x => x.CreationTime).FirstOrDefault();
            if (firstStageDeviceJob != null)
            {
                return pendingJobs.Where(x => x.ScopeID == firstStageDeviceJob.ScopeID).OrderBy(x => x.JobType).ThenBy(x => x.CreationTime).ToList();
            }

            //Rule 3 - DeleteDeviceFromCollection for deviceID with SoftwareAssignment job always returned first
            var firstDeleteDeviceFromCollectionJob = pendingJobs.Where(x => x.JobType == (int)JobType.DeleteDeviceFromCollection).OrderBy(x => x.CreationTime).FirstOrDefault();
            if (firstDeleteDeviceFromCollectionJob != null)
            {
                // The first sequence holds this scope's DeleteDeviceFromCollection rows by
                // creation time, and the second holds all rows of the scope. Both contain the same
                // entity objects, so Union drops the repeats and keeps the first order. Example:
                // delete rows D1 and D2 plus a row A with a lower type value give D1, D2, A rather
                // than A, D1, D2.
                return pendingJobs.Where(x => x.ScopeID == firstDeleteDeviceFromCollectionJob.ScopeID && x.JobType == (int)JobType.DeleteDeviceFromCollection).OrderBy(x => x.CreationTime).Union(pendingJobs.Where(x => x.ScopeID == firstDeleteDeviceFromCollectionJob.ScopeID).OrderBy(x => x.JobType).ThenBy(x => x.CreationTime)).ToList();
            }

            //Rule 4 - SoftwareAssignment jobs always returned first
            var firstSoftwareAssinmentJob = pendingJobs.Where(x => x.JobType == (int)JobType.CollectionAssignment).OrderBy(x => x.CreationTime).FirstOrDefault();
            if (firstSoftwareAssinmentJob != null)
            {
                // Same pattern as the rule above: this scope's CollectionAssignment rows come
                // first by creation time, then the scope's other rows by type and time.
                return pendingJobs.Where(x => x.ScopeID == firstSoftwareAssinmentJob.ScopeID && x.JobType == (int)JobType.CollectionAssignment).OrderBy(x => x.CreationTime).Union(pendingJobs.Where(x => x.ScopeID == firstSoftwareAssinmentJob.ScopeID).OrderBy(x => x.JobType).ThenBy(x => x.CreationTime)).ToList();
            }
            
            //Rule 5 - Other jobs always returned first if no SoftwareAssignment job creates a device queue
            var otherDeviceJobs = pendingJobs.GroupBy(x => x.ScopeID).Where(g => g.Count() > 1).Select(g => g.Key).ToList();
            // ID is the last tie-break when type and creation time are equal.
            if (otherDeviceJobs.Any()) return pendingJobs.Where(x => x.ScopeID == otherDeviceJobs.FirstOrDefault()).OrderBy(x => x.JobType).ThenBy(x => x.CreationTime).ThenBy(x => x.ID).ToList();

            // Reached only when every eligible scope has exactly one pending row, because rule 5
            // catches any scope with two. Example: four single-row scopes and count 3 give the
            // three rows with the lowest JobType values, older first on ties.
            return pendingJobs.OrderBy(x => x.JobType).ThenBy(x => x.CreationTime).Take(count).ToList();
        }

        #region IJobQueue Members

        /// <summary>
        /// Writes all given jobs in one SaveChanges. The lock orders this write against NextJobs on
        /// the same instance.
        /// </summary>
        public void Enqueue(params AbstractJob[] jobs)
        {
            if (jobs == null) throw new ArgumentNullException("jobs");
            if (jobs.Length == 0) return;
            Log.Debug("Enqueue Jobs");
            try
            {
                lock (queueLock)
                {
                    using (var context = new ZenveVikEntities(dbConnection))
                    {
                        // With automatic change detection off, each Add skips rescanning the
                        // tracked entities but still marks the new row as added. Validation is
                        // also skipped on save.
                        context.Configuration.AutoDetectChangesEnabled = false;
                        context.Configuration.ValidateOnSaveEnabled = false;
                        foreach (var job in jobs)
                        {
                            // JobData and AllocatedResource are stored as JSON text, and CreateJob
                            // reads them back with the type chosen by JobType. An empty command is
                            // stored as null.
                            var jobEntity = new DataAccess.Job
                                {
                                    ScopeID = job.ScopeID,
                                    TransactionID = job.TransactionID,
                                    UserName = job.UserName,
                                    CreationTime = job.CreationTime,
                                    JobType = (int)job.JobType,
                                    JobData = JsonConvert.SerializeObject(job.JobData),
                                    CommandAfterSuccessJob = !string.IsNullOrEmpty(job.CommandAfterSuccessJob) ? job.CommandAfterSuccessJob : null,
                                    AllocatedResource = JsonConvert.SerializeObject(job.AllocatedResource),
                                    State = (int)JobState.Pending,
                                    ThreadID = null
                                };
                            context.Job.Add(jobEntity);
                        }
                        // Waiters are woken only when at least one row was written. The
                        // surrounding lock supplies the ownership PulseAll requires.
                        if (context.SaveChanges() > 0) Monitor.PulseAll(queueLock);
                    }
                }
                Log.DebugFormat("Enqueue Jobs done, Count='{0}'", jobs.Length);
            }
            catch (Exception ex)
            {
                // Failures are logged and passed on, so the caller learns that the jobs were not
                // stored.
                Log.Error("Enqueue Jobs failed", ex);
                throw;
            }
        }

        /// <summary>
        /// The check runs once. After any pulse the method returns, and NextJobs may still return
        /// null. PendingJobsExists returns false on a database error, so a failed check also leads
        /// to waiting until the next pulse.
        /// </summary>
        public void Wait()
        {
            try
            {
                lock (queueLock)
                {
                    // Monitor.Wait releases queueLock while blocked, which lets Enqueue or
                    // PulseAll take it and pulse.
                    if (!PendingJobsExists()) Monitor.Wait(queueLock);
                }
            }
            catch (ThreadInterruptedException ex)
            {
                // An interrupt is logged and swallowed, so the caller simply returns from Wait.
                Log.Warn("Log Queue was interrupted.", ex);
            }
        }

        public IEnumerable<AbstractJob> NextJobs(string threadID)
        {
            lock (queueLock)
            {
                // The lock is held across read, mark and save, so no second caller on this
                // instance can select the same pending rows in between.
                return NextJobs(threadID, dequeueBlockSize);
            }
        }

        public void PulseAll()
        {
            lock (queueLock)
            {
                // Wakes every thread blocked in Wait without adding jobs. Each woken thread
                // returns from Wait.
                Monitor.PulseAll(queueLock);
            }
        }

        /// <summary>
        /// Sets the state of the rows whose IDs match the given jobs and, when resetThreadID is
        /// set, clears their thread ID. Any error returns false instead of throwing.
        /// </summary>
        public bool SetJobState(JobState state, bool resetThreadID, params AbstractJob[] jobs)
        {
            if (jobs == null) throw new ArgumentNullException("jobs");
            if (jobs.Length == 0) return false;
            Log.Debug("SetJobState");
            try
            {
                using (var context = new ZenveVikEntities(dbConnection))
                {
                    // Enumerable.Join runs in memory: context.Job is enumerated and tracked, and
                    // each row whose ID matches a job is changed. Without resetThreadID, ThreadID
                    // is given its own value, which is no change.
                    jobs.Join(context.Job, a => a.ID, b => b.ID, (a, b) => b).AsParallel().ForAll(x =>
                        {
                            x.State = (int)state;
                            x.ThreadID = resetThreadID ? null : x.ThreadID;
                        });
                    // SaveChanges counts only rows that actually changed. A missing ID, a repeated
                    // job, or a row whose values stay the same makes the result false even when
                    // the other rows were saved. Example: three jobs where one row is already in
                    // that state with a null thread ID and resetThreadID is true saves 2 and
                    // returns false.
                    var success = context.SaveChanges() == jobs.Length;
                    Log.DebugFormat("SetJobState done, Success='{0}'", success);
                    return success;
                }
            }
            catch (Exception ex)
            {
                Log.Error("SetJobState failed", ex);
                return false;
            }
        }

        public bool CompleteJob(JobResult jobResult, AbstractJob job)
        {
            if (jobResult == null) throw new ArgumentNullException("jobResult");
            if (job == null) throw new ArgumentNullException("job");
            Log.Debug("CompleteJob");
            // The stored row is found again by the job's ID, and only the result's message comes
            // from jobResult. A row that no longer exists gives false.
            var success = ArchiveJob(JobState.Completed, jobResult.Message, job);
            Log.DebugFormat("CompleteJob done, Success='{0}'", success);
            return success;
        }

        /// <summary>
        /// Device jobs come first by descending ID, then user jobs by descending ID. The two lists
        /// are not merged into one overall order.
        /// </summary>
        public ICollection<Management.Common.Jobs.Job> ListJobs(IEnumerable<int> deviceIDs,
            IEnumerable<int> permittedUserResourceIDs)
        {
            try
            {
                Log.Debug("ListJobs");
                using (var context = new ZenveVikEntities(dbConnection))
                {
                    // A lazy PLINQ query over the whole Job set. It runs once for each list below,
                    // so the table is read and each AllocatedResource deserialized twice. Active
                    // rows carry no message, so an empty string is passed.
                    var active =
                        context.Job
                                      .AsParallel()
                                      .Select(x => new Management.Common.Jobs.Job(
                                                                     x.ID,
                                                                     x.ScopeID,
                                                                     x.TransactionID,
                                                                     x.UserName,
                                                                     x.CreationTime,
                                                                     (JobType)x.JobType,
                                                                     x.JobData,
                                                                     x.CommandAfterSuccessJob,
                                                                     JsonConvert.DeserializeObject<ResourceInfo>(x.AllocatedResource),
                                                                     (JobState) x.State,
                                                                     string.Empty,
                                                                     x.ThreadID));
                    var devicesJobs =
                        active
                            .Where(x => x.AllocatedResource.ResourceType == ResourceType.Device)
                            .Join(deviceIDs.AsParallel(), job => job.AllocatedResource.ResourceID, deviceID => deviceID, (job, deviceID) => job).OrderByDescending(x => x.ID).ToList();
                    var usersCollectionsJobs = active.Where(x => x.AllocatedResource.ResourceType == ResourceType.User).Join(permittedUserResourceIDs.AsParallel(), job => job.AllocatedResource.ResourceID, userID => userID, (job, userID) => job).OrderByDescending(x => x.ID).ToList();
                    // Union removes repeated objects, such as those from a repeated ID. No job can
                    // be in both lists, because their resource types differ.
                    var ret = devicesJobs.Union(usersCollectionsJobs).ToList();
                    Log.DebugFormat("ListJobs done, Count='{0}'", ret.Count);
                    return ret;
                }
            }
            catch (Exception ex)
            {
                Log.Error("ListJobs failed", ex);
                // Any failure, including a row whose resource JSON cannot be read, is rethrown as
                // EcmServerException with this code.
                throw new EcmServerException("LIST_JOBS_FAILED", ex);
            }
        }

        public ICollection<Management.Common.Jobs.Job> ListArchivedJobs(IEnumerable<int> deviceIDs,
            IEnumerable<int> permittedUserResourceIDs)
        {
            try
            {
                Log.Debug("ListArchivedJobs");
                using (var context = new ZenveVikEntities(dbConnection))
                {
                    var sw = new Stopwatch();
                    sw.Start();
                    // Unlike ListJobs, the archive is read once with ToList, and each row's stored
                    // message is kept. The filtering and ordering below match ListJobs.
                    var allJobs = context.JobArchive.AsParallel().Select(b => new Management.Common.Jobs.Job(b.ID,
                            b.ScopeID,
                            b.TransactionID,
                            b.UserName,
                            b.CreationTime,
                            (JobType) b.JobType,
                            b.JobData,
                            b.CommandAfterSuccessJob,
                            JsonConvert.DeserializeObject<ResourceInfo>(b.AllocatedResource),
                            (JobState) b.State,
                            b.Message,
                            b.ThreadID)).ToList();

                    var devicesJobs =
                        allJobs.Where(x => x.AllocatedResource.ResourceType == ResourceType.Device)
                               .Join(deviceIDs.AsParallel(), job => job.AllocatedResource.ResourceID, deviceID => deviceID, (job, deviceID) => job).OrderByDescending(x => x.ID).ToList();
                    var usersCollectionsJobs = allJobs.Where(x => x.AllocatedResource.ResourceType == ResourceType.User)
                                                      .Join(permittedUserResourceIDs.AsParallel(), job => job.AllocatedResource.ResourceID, userID => userID, (job, userID) => job).OrderByDescending(x => x.ID).ToList();

                    var ret = devicesJobs.Union(usersCollectionsJobs).ToList();
                    Log.DebugFormat("ListArchivedJobs done, Count='{0}'", ret.Count);
                    sw.Stop();
                    return ret;
                }
            }
            catch (Exception ex)
            {
                Log.Error("ListArchivedJobs failed", ex);
                // Any failure is wrapped with its own code, as in ListJobs.
                throw new EcmServerException("LIST_ARCHIVED_JOBS_FAILED", ex);
            }
        }

        /// <summary>
        /// Puts rows in states 1 and 2 back to pending with no thread ID, so NextJobs can hand them
        /// out again. Rows in state 4 are not touched and keep blocking their scope in
        /// ListPendingJobs. It takes no lock and wakes no waiters.
        /// </summary>
        public void Restore()
        {
            try
            {
                Log.Debug("Restore");
                using (var context = new ZenveVikEntities(dbConnection))
                {
                    var jobs = context.Job.Where(x => x.State == 1 || x.State == 2);
                    if (jobs.Any())
                    {
                        // The rows are loaded and changed as tracked entities, so one SaveChanges
                        // writes them all.
                        jobs.ToList().ForEach(x =>
                            {
                                x.State = 0; //JobState.Pending
                                x.ThreadID = null;
                            });
                        var count = context.SaveChanges();
                        Log.DebugFormat("Restore done, Count='{0}'", count);
                    }
                    else
                    {
                        Log.Debug("Restore done, no Jobs found to restore");
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error("Restore failed", ex);
                throw;
            }
        }

        #endregion

        /// <summary>
        /// Uses the same query as NextJobs, so it tells whether NextJobs would find anything. Wait
        /// calls it under queueLock. An error counts as false.
        /// </summary>
        private bool PendingJobsExists()
        {
            Log.Debug("PendingJobsExists");
            try
            {
                using (var context = new ZenveVikEntities(dbConnection))
                {
                    var pendingJobsExists = ListPendingJobs(context).Any();
                    Log.DebugFormat("PendingJobsExists done, Exists='{0}'", pendingJobsExists);
                    return pendingJobsExists;
                }
            }
            catch (Exception ex)
            {
                Log.Error("PendingJobsExists failed", ex);
                return false;
            }
        }

        /// <summary>
        /// Returns null, not an empty sequence, when nothing is pending or when reading or saving
        /// fails.
        /// </summary>
        private IEnumerable<AbstractJob> NextJobs(string threadID, int count)
        {
            Log.Debug("NextJobs");
            try
            {
                using (var context = new ZenveVikEntities(dbConnection))
                {
                    // The eligible rows come back as tracked entities, so the changes made to them
                    // below are written by the one SaveChanges at the end.
                    var newNextPendingJobs = ListPendingJobs(context);
                    var nextPendingJobs = NextPendingJobs(newNextPendingJobs, count);
                    if (nextPendingJobs.Any())
                    {

                        // Every selected row is marked before any job is built, including rows
                        // that are then moved to the archive.
                        nextPendingJobs.AsParallel().ForAll(x =>
                        {
                            x.State = (int)JobState.InProgress;
                            x.ThreadID = threadID;
                        });
                        // All jobs are built before saving. A row that fails to build is archived
                        // with the failure, so it is not selected again on every call and the
                        // queue goes on with the others.
                        var result = new List<AbstractJob>();
                        // The result keeps the order chosen by NextPendingJobs, minus rows that
                        // failed. If every row fails, the list is empty rather than null.
                        foreach (var jobEntity in nextPendingJobs)
                        {
                            try
                            {
                                result.Add(CreateJob(jobEntity));
                            }
                            catch (Exception)
                            {
                                context.Job.Remove(jobEntity);
                                // The archive row keeps the same ID and records the calling
                                // thread's ID, not the stored one.
                                context.JobArchive.Add(new JobArchive { ID = jobEntity.ID, ScopeID = jobEntity.ScopeID, TransactionID = jobEntity.TransactionID,
                                    UserName = jobEntity.UserName, CreationTime = jobEntity.CreationTime, JobType = jobEntity.JobType, JobData = jobEntity.JobData,
                                    CommandAfterSuccessJob = jobEntity.CommandAfterSuccessJob, AllocatedResource = jobEntity.AllocatedResource,
                                    State = (int)JobState.Completed, ThreadID = threadID, Message = "Job data could not be read" });
                            }
                        }
                        // If this save throws, the catch returns null and the built jobs are
                        // dropped. No row in the database has changed, so the rows remain pending.
                        context.SaveChanges();
                        Log.DebugFormat("NextJobs done, Count='{0}'", result.Count);
                        return result;
                    }
                    return null;
                }
            }
            catch (Exception ex)
            {
                Log.Error("NextJobs failed", ex);
                return null;
            }
        }

        /// <summary>
        /// Moves one row to the archive in a single SaveChanges: the Job row is deleted and a copy
        /// is inserted with the new state and message. The stored thread ID is kept.
        /// </summary>
        private bool ArchiveJob(JobState state, string message, AbstractJob job)
        {
            Log.Debug("ArchiveJob");
            try
            {
                using (var context = new ZenveVikEntities(dbConnection))
                {
                    // SingleOrDefault throws if two rows share the ID, and the catch then returns
                    // false.
                    var jobEntity = context.Job.SingleOrDefault(x => x.ID == job.ID);
                    if (jobEntity == null)
                    {
                        Log.DebugFormat("Job by ID='{0}' not found", job.ID);
                        return false;
                    }
                    context.Job.Remove(jobEntity);
                    var jobArchive =
                        new JobArchive
                        {
                            ID = jobEntity.ID,
                            ScopeID = jobEntity.ScopeID,
                            TransactionID = jobEntity.TransactionID,
                            UserName = jobEntity.UserName,
                            CreationTime = jobEntity.CreationTime,
                            JobType = jobEntity.JobType,
                            JobData = jobEntity.JobData,
                            CommandAfterSuccessJob = jobEntity.CommandAfterSuccessJob,
                            AllocatedResource = jobEntity.AllocatedResource,
                            State = (int) state,
                            ThreadID = jobEntity.ThreadID,
                            Message = message
                        };
                    context.JobArchive.Add(jobArchive);
                    var count = context.SaveChanges();
                    Log.Debug("ArchiveJob done");
                    // Exactly two written rows, one delete and one insert, count as success.
                    return count == 2;
                }
            }
            catch (Exception ex)
            {
                Log.Error("ArchiveJob failed", ex);
                return false;
            }
        }
    }
}
