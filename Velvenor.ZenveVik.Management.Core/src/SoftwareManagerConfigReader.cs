using System;
using log4net;
using System.Reflection;

namespace Velvenor.ZenveVik.Management.Core
{
    /// <summary>
    /// Reads the software state polling interval from settings. A failed read is logged and gives
    /// null, so callers must handle a missing config.
    /// </summary>
    public class SoftwareManagerConfigReader : ISoftwareManagerConfigReader
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private readonly ISettingReader settingReader;

        public SoftwareManagerConfigReader(ISettingReader settingReader)
        {
            this.settingReader = settingReader;
        }

        public SoftwareManagerConfig Read()
        {
            try
            {
                // When "SoftwareStateCheckInterval" is absent, 60 seconds is used.
                var softwareManagerConfig = new SoftwareManagerConfig(
                    settingReader.GetValue<int>("SoftwareStateCheckInterval", 60)
                );

                Log.DebugFormat("SoftwareManagerConfig read successfully, {0}", softwareManagerConfig);
                return softwareManagerConfig;
            }
            catch (Exception ex)
            {
                Log.Error("Read SoftwareManagerConfig failed", ex);
                return null;
            }
        }
    }
}
