/*
 * Holds the software manager check interval, which is checked once at construction.
 */
namespace Velvenor.ZenveVik.Management.Core
{
    using System;

    public class SoftwareManagerConfig
    {
        public SoftwareManagerConfig(int checkInterval)
        {
            // Only negative values throw; zero and any positive interval are kept as given.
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
