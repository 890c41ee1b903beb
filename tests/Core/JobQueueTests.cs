using System;
using System.Linq;
using Velvenor.ZenveVik.Management.Common;
using Velvenor.ZenveVik.Management.Common.Jobs;
using Velvenor.ZenveVik.Management.Core;
using Velvenor.ZenveVik.Management.DataAccess;
using DeviceVariableItem = Velvenor.ZenveVik.Management.Sccm.DeviceVariableItem;
using Velvenor.ZenveVik.Tests.DataAccess;
using Xunit;

namespace Velvenor.ZenveVik.Tests.Core
{
    [Collection("Core")]
    public class JobQueueTests
    {
        private static ResourceInfo Device(int id, string name)
        {
            return new ResourceInfo { ResourceID = id, ResourceName = name, ResourceType = ResourceType.Device };
        }

        [Fact]
        public void QueuedJobsAreHandedOutPerDeviceAndRestoredAfterRestart()
        {
            var connectionString = TestDatabase.Create();
            var now = DateTime.UtcNow;
            var queue = new JobQueue(connectionString);
            queue.Enqueue(
                new UpdateDeviceJob(-1, "PC1", Guid.NewGuid(), "tester", now, new UpdateDeviceJobData("PC1", new DeviceVariableItem[0], new string[0], null, false), null, Device(1, "PC1")),
                new DeleteDeviceJob(-1, "PC1", Guid.NewGuid(), "tester", now.AddSeconds(1), new DeleteDeviceJobData("PC1", true), null, Device(1, "PC1")),
                new DeleteDeviceJob(-1, "PC2", Guid.NewGuid(), "tester", now.AddSeconds(2), new DeleteDeviceJobData("PC2", false), null, Device(2, "PC2")));

            // Deletes go first, and one device's jobs go to one thread, the delete ahead.
            var taken = queue.NextJobs("worker1").ToList();
            Assert.Equal(new[] { JobType.DeleteDevice, JobType.UpdateDevice }, taken.Select(x => x.JobType).ToArray());
            Assert.All(taken, x => Assert.Equal("PC1", x.ScopeID));
            Assert.Equal("PC2", queue.NextJobs("worker2").Single().ScopeID);
            Assert.Null(queue.NextJobs("worker3"));

            // After a restart the jobs left taken are handed out again, their data intact.
            var restarted = new JobQueue(connectionString);
            restarted.Restore();
            var again = restarted.NextJobs("worker1").ToList();
            Assert.Equal(new[] { "PC1", "PC1" }, again.Select(x => x.ScopeID));
            Assert.True(((DeleteDeviceJobData)again[0].JobData).DeleteSccmObject);

            Assert.True(restarted.CompleteJob(new JobResult(true, "done"), again[0]));
            using (var context = new ZenveVikEntities(connectionString))
            {
                Assert.Equal(2, context.Job.Count());
                Assert.Equal("done", context.JobArchive.Single().Message);
            }
        }
    }
}
