/*
 * Exercises JobQueue against a fresh database from TestDatabase.Create: the order and grouping in
 * which NextJobs hands out queued jobs, their return after a new queue calls Restore, the
 * archiving of a job whose stored data can't be read, and how the software manager's CompleteJob
 * settles SoftwareAssignmentState rows by transaction ID. The last test needs a running
 * CoreServer, which is why the class sits in the Core collection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Velvenor.ZenveVik.Management.Common;
using Velvenor.ZenveVik.Management.Common.Jobs;
using Velvenor.ZenveVik.Management.Core;
using Velvenor.ZenveVik.Management.DataAccess;
using DeviceVariableItem = Velvenor.ZenveVik.Management.Sccm.DeviceVariableItem;
using SoftwareAction = Velvenor.ZenveVik.Management.Common.Software.SoftwareAction;
using SoftwareAssignmentStateEnum = Velvenor.ZenveVik.Management.Common.Software.SoftwareAssignmentStateEnum;
using Velvenor.ZenveVik.Tests.DataAccess;
using Xunit;

namespace Velvenor.ZenveVik.Tests.Core
{
    [Collection("Core")]
    public class JobQueueTests
    {
        private static ResourceInfo Device(int id, string name)
        {
            // Every job here is for a device; jobs for the same name share the ID and name given.
            return new ResourceInfo { ResourceID = id, ResourceName = name, ResourceType = ResourceType.Device };
        }

        [Fact]
        public void QueuedJobsAreHandedOutPerDeviceAndRestoredAfterRestart()
        {
            var connectionString = TestDatabase.Create();
            var now = DateTime.UtcNow;
            var queue = new JobQueue(connectionString);
            // Enqueued at now, now+1s and now+2s: PC1's update first, then PC1's delete, then
            // PC2's delete.
            queue.Enqueue(
                new UpdateDeviceJob(-1, "PC1", Guid.NewGuid(), "tester", now, new UpdateDeviceJobData("PC1", new DeviceVariableItem[0], new string[0], null, false), null, Device(1, "PC1")),
                new DeleteDeviceJob(-1, "PC1", Guid.NewGuid(), "tester", now.AddSeconds(1), new DeleteDeviceJobData("PC1", true), null, Device(1, "PC1")),
                new DeleteDeviceJob(-1, "PC2", Guid.NewGuid(), "tester", now.AddSeconds(2), new DeleteDeviceJobData("PC2", false), null, Device(2, "PC2")));

            // Deletes go first, and one device's jobs go to one thread, the delete ahead.
            var taken = queue.NextJobs("worker1").ToList();
            // PC1's delete comes ahead of its update even though the update was enqueued a second
            // earlier.
            Assert.Equal(new[] { JobType.DeleteDevice, JobType.UpdateDevice }, taken.Select(x => x.JobType).ToArray());
            Assert.All(taken, x => Assert.Equal("PC1", x.ScopeID));
            Assert.Equal("PC2", queue.NextJobs("worker2").Single().ScopeID);
            // When nothing is left to hand out, NextJobs gives null, not an empty sequence.
            Assert.Null(queue.NextJobs("worker3"));

            // After a restart the jobs left taken are handed out again, their data intact.
            var restarted = new JobQueue(connectionString);
            // worker1 never completed its jobs, so Restore on a queue over the same database makes
            // them available again.
            restarted.Restore();
            var again = restarted.NextJobs("worker1").ToList();
            Assert.Equal(new[] { "PC1", "PC1" }, again.Select(x => x.ScopeID));
            // DeleteSccmObject was true when enqueued; reading it back shows the job data was
            // stored and restored whole.
            Assert.True(((DeleteDeviceJobData)again[0].JobData).DeleteSccmObject);

            Assert.True(restarted.CompleteJob(new JobResult(true, "done"), again[0]));
            using (var context = new ZenveVikEntities(connectionString))
            {
                // Completing the delete leaves PC1's update and PC2's delete in Job, and moves the
                // completed job to JobArchive with its result message.
                Assert.Equal(2, context.Job.Count());
                Assert.Equal("done", context.JobArchive.Single().Message);
            }
        }

        [Fact]
        public void AJobWhoseDataCannotBeReadIsArchivedAndTheOthersAreHandedOut()
        {
            var connectionString = TestDatabase.Create();
            var queue = new JobQueue(connectionString);
            foreach (var name in new[] { "PC1", "PC2" })
            {
                queue.Enqueue(new UpdateDeviceJob(-1, name, Guid.NewGuid(), "tester", DateTime.UtcNow, new UpdateDeviceJobData(name, new DeviceVariableItem[0], new string[0], null, false), null, Device(1, name)));
            }
            using (var context = new ZenveVikEntities(connectionString))
            {
                // A lone brace overwrites PC1's stored job data so that it can no longer be read
                // back into job data.
                context.Job.Single(x => x.ScopeID == "PC1").JobData = "{";
                context.SaveChanges();
            }

            // NextJobs passes over the unreadable PC1 job rather than failing, and hands out only
            // PC2's.
            Assert.Equal("PC2", queue.NextJobs("worker1").Single().ScopeID);
            using (var context = new ZenveVikEntities(connectionString))
            {
                Assert.Equal("PC1", context.JobArchive.Single().ScopeID);
            }
        }

        [Fact]
        public void SoftwareAssignmentJobCompletionFindsItsRowsByTransaction()
        {
            // The software manager is reached through the running daemon's field, so a whole
            // server is started rather than a bare queue.
            using (var core = new CoreServer())
            {
                var failed = Guid.NewGuid();
                var succeeded = Guid.NewGuid();
                using (var context = new ZenveVikEntities(core.ConnectionString))
                {
                    // Both rows share a collection and differ only in their assignment GUID, the
                    // transaction ID the completion looks them up by.
                    context.SoftwareAssignmentState.Add(new SoftwareAssignmentState { ResourceID = 1, InstallCollectionID = "ZV100002", SoftwareAssignmentGuid = failed });
                    context.SoftwareAssignmentState.Add(new SoftwareAssignmentState { ResourceID = 2, InstallCollectionID = "ZV100002", SoftwareAssignmentGuid = succeeded });
                    context.SaveChanges();
                }

                var softwareManager = core.Daemon<ISoftwareManagerInternal>("softwareManager");
                foreach (var transactionID in new[] { failed, succeeded })
                {
                    var job = new CollectionAssignmentJob(-1, "ZV100002", transactionID, "tester", DateTime.UtcNow,
                        new CollectionAssignmentJobData(SoftwareAction.Install, "ZV100002", null, new List<string> { "PC1" }), null, Device(1, "PC1"));
                    // Both results carry the same message, but only the failed one is expected to
                    // record it, as ErrorArgument.
                    softwareManager.CompleteJob(new JobResult(transactionID == succeeded, "collection not found"), job);
                }

                // A failed job's rows turn Error, a successful job's rows are done and gone.
                using (var context = new ZenveVikEntities(core.ConnectionString))
                {
                    // Single also proves the succeeded transaction's row was deleted rather than
                    // updated.
                    var state = context.SoftwareAssignmentState.Single();
                    Assert.Equal(failed, state.SoftwareAssignmentGuid);
                    Assert.Equal((int)SoftwareAssignmentStateEnum.Error, state.State);
                    Assert.Equal("collection not found", state.ErrorArgument);
                }
            }
        }
    }
}
