/*
 * Holds a check interval that is rejected when negative at construction and is read-only
 * afterward.
 */
using System;

namespace Velvenor.ZenveVik.Management.Core
{
    public class SccmDeviceCacheConfig
    {
        public SccmDeviceCacheConfig (int checkInterval)
        {
            // Zero passes; only negative values throw.
            if (checkInterval < 0)
            {
                throw new ArgumentException(string.Format("checkInterval must be greater than 0"));
            }

            this.CheckInterval = checkInterval;
        }

        public int CheckInterval { get; private set; }

        public override string ToString()
        {
            return string.Format("CheckInterval='{0}'", this.CheckInterval);
        }
    }
}
