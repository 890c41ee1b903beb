/*
 * Builds a JobProcessingConfig from two settings: NumWorkerThreads (default 3) and
 * TimeoutDeviceCommand in seconds (default 10). Read returns null instead of throwing when the
 * config can't be built.
 */
namespace Velvenor.ZenveVik.Management.Core
{
    using System;
    using System.Reflection;
    using log4net;

    public class JobProcessingConfigReader : IJobProcessingConfigReader
    {
        private readonly ISettingReader settingReader;

        public JobProcessingConfigReader(ISettingReader settingReader)
        {
            this.settingReader = settingReader;
        }

        public JobProcessingConfig Read()
        {
            try
            {
                int numWorkerThreads = this.settingReader.GetValue<int>("NumWorkerThreads", 3);

                int timeoutDeviceCommandInSec = this.settingReader.GetValue<int>("TimeoutDeviceCommand", 10);

                // The setting holds whole seconds; for example 10 becomes 00:00:10.
                TimeSpan timeoutDeviceCommand = new TimeSpan(0, 0, timeoutDeviceCommandInSec);

                // Create config object
                JobProcessingConfig config = new JobProcessingConfig(numWorkerThreads, timeoutDeviceCommand);

                Log.DebugFormat("JobProcessingConfig read successfully, {0}", config);

                return config;
            }
            catch (Exception x)
            {
                // Failures caught here include an out-of-range thread count, such as 25, which
                // JobProcessingConfig rejects. Callers then receive null and must check for it.
                Log.Error("Read JobProcessingConfig failed", x);

                return null;
            }
        }

        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    }
}
