/*
 * Holds a cached value with its timing data: creation time, an absolute expiration instant, an
 * optional sliding interval and a last access time. Constructors choose which of these to set, and
 * every field stays writable through its property; nothing here checks expiry or updates the
 * access time.
 */
using System;

namespace Velvenor.ZenveVik.Library.Caching
{
    public class CacheItem
    {
        private DateTime createdDate = DateTime.Now;
        /// <summary>
        /// MaxValue is the default, so an item built without an absolute expiration never reaches
        /// one.
        /// </summary>
        private DateTime expirationDate = DateTime.MaxValue;
        private object itemValue;
        /// <summary>
        /// Stays a zero TimeSpan unless a sliding interval is given.
        /// </summary>
        private TimeSpan slidingExpirationTime;
        private DateTime lastAccessTime = DateTime.Now;

        public CacheItem(object itemValue)
        {
            this.itemValue = itemValue;
        }

        public CacheItem(object itemValue, DateTime expirationDate) :
            this(itemValue)
        {
            this.expirationDate = expirationDate;
        }

        /// <summary>
        /// Field initializers run before this body, so createdDate is already set; created at 10:00
        /// with 30 minutes gives 10:30.
        /// </summary>
        public CacheItem(object itemValue, TimeSpan expirationTime)
        {
            this.itemValue = itemValue;
            this.expirationDate = this.createdDate.Add(expirationTime);
        }

        public CacheItem(object itemValue, TimeSpan expirationTime, bool slidingExpiration)
        {
            this.itemValue = itemValue;
            // When sliding, expirationDate keeps MaxValue and only the interval is stored.
            if (slidingExpiration)
                this.slidingExpirationTime = expirationTime;
            else
                this.expirationDate = this.createdDate.Add(expirationTime);
        }

        /// <summary>
        /// Sets both an absolute limit and a sliding interval.
        /// </summary>
        public CacheItem(object itemValue, DateTime expirationDate, TimeSpan slidingExpirationTime) :
            this(itemValue, expirationDate)
        {
            this.slidingExpirationTime = slidingExpirationTime;
        }

        public object ItemValue
        {
            get { return this.itemValue; }
            set { this.itemValue = value; }
        }

        public DateTime CreatedDate
        {
            get { return this.createdDate; }
            set { this.createdDate = value; }
        }

        public DateTime ExpirationDate
        {
            get { return this.expirationDate; }
            set { this.expirationDate = value; }
        }

        public TimeSpan SlidingExpirationTime
        {
            get { return this.slidingExpirationTime; }
            set { this.slidingExpirationTime = value; }
        }

        public DateTime LastAccessTime
        {
            get { return this.lastAccessTime; }
            set { this.lastAccessTime = value; }
        }
    }
}
