/*
 * Holds the monitor's polling interval in seconds, which DeviceStateMonitor uses as its wait
 * between checks.
 */
using System;

namespace Velvenor.ZenveVik.Management.Core
{
    public class DeviceStateMonitorConfig
    {
        public DeviceStateMonitorConfig(int checkInterval)
        {
            // Only negative values throw; zero is accepted and means no wait between checks.
            if (checkInterval < 0)
            {
                throw new ArgumentException(string.Format("checkInterval must be greater than 0"));
            }

            CheckInterval = checkInterval;
        }

        public int CheckInterval { get; private set; }

        public override string ToString()
        {
            return string.Format("CheckInterval='{0}'", CheckInterval);
        }
    }
}
