using System;
using System.Linq;
using System.Runtime.Caching;

namespace Velvenor.ZenveVik.Library.Caching
{
    /// <summary>
    /// The process-wide cache. Each value is kept in a CacheItem inside a MemoryCache, which drops
    /// the item at its absolute expiry date. The sliding period is checked here on every read
    /// against the item's LastAccessTime, which each successful read stamps.
    /// </summary>
    public sealed class Cache
    {
        private static readonly Cache instance = new Cache();
        private readonly MemoryCache store = new MemoryCache("Velvenor.ZenveVik.Library.Caching");

        private Cache()
        {
        }

        public static Cache Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// Returns the stored value, or null when the key is unknown or the item has expired.
        /// </summary>
        public object this[string key]
        {
            get
            {
                var item = this.store.Get(key) as CacheItem;
                if (item == null)
                    return null;

                var now = DateTime.Now;
                if (item.SlidingExpirationTime > TimeSpan.Zero && now - item.LastAccessTime > item.SlidingExpirationTime)
                {
                    this.store.Remove(key);
                    return null;
                }

                item.LastAccessTime = now;
                return item.ItemValue;
            }
        }

        /// <summary>
        /// Stores the value under the key, replacing any item stored there. It expires at
        /// absoluteExpiration, or earlier when it is not read within slidingExpiration
        /// (TimeSpan.Zero: no sliding period).
        /// </summary>
        public void Insert(string key, object value, DateTime absoluteExpiration, TimeSpan slidingExpiration)
        {
            var item = new CacheItem(value, absoluteExpiration, slidingExpiration);
            var policy = new CacheItemPolicy();
            if (absoluteExpiration != DateTime.MaxValue)
                policy.AbsoluteExpiration = absoluteExpiration;
            this.store.Set(key, item, policy);
        }

        public void Remove(string key)
        {
            this.store.Remove(key);
        }

        public void Clear()
        {
            foreach (var key in this.store.Select(x => x.Key).ToList())
                this.store.Remove(key);
        }
    }
}
