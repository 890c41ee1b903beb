using System;
using System.Threading;
using Velvenor.ZenveVik.Library.Caching;
using Xunit;

namespace Velvenor.ZenveVik.Tests.Libraries
{
    /// <summary>
    /// The cache is one per process and the management server clears it when it starts and stops,
    /// so these tests don't run beside the server's.
    /// </summary>
    [Collection("Core")]
    public class CacheTests
    {
        private static string NewKey()
        {
            return Guid.NewGuid().ToString();
        }

        [Fact]
        public void ItemsExpireAbsoluteAndSliding()
        {
            var absolute = NewKey();
            var sliding = NewKey();
            Cache.Instance.Insert(absolute, "a", DateTime.UtcNow.AddMilliseconds(1500), TimeSpan.Zero);
            Cache.Instance.Insert(sliding, "s", DateTime.UtcNow.AddMinutes(15), TimeSpan.FromMilliseconds(1500));

            Thread.Sleep(1000);
            Assert.Equal("s", Cache.Instance[sliding]);
            Thread.Sleep(1000);
            // 2 s after the insert, but read 1 s ago: the sliding item is still there; the absolute one is past its date.
            Assert.Equal("s", Cache.Instance[sliding]);
            Assert.Null(Cache.Instance[absolute]);
            Thread.Sleep(2500);
            Assert.Null(Cache.Instance[sliding]);
        }

        [Fact]
        public void RemoveAndClearDropItems()
        {
            var first = NewKey();
            var second = NewKey();
            Cache.Instance.Insert(first, 1, DateTime.UtcNow.AddMinutes(15), new TimeSpan(0, 1, 0));
            Cache.Instance.Insert(second, 2, DateTime.UtcNow.AddMinutes(15), new TimeSpan(0, 1, 0));

            Cache.Instance.Remove(first);
            Assert.Null(Cache.Instance[first]);
            Assert.Equal(2, Cache.Instance[second]);

            Cache.Instance.Clear();
            Assert.Null(Cache.Instance[second]);
        }
    }
}
