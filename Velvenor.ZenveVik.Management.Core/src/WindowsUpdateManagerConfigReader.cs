/*
 * Builds one WindowsUpdateManagerConfig from three integer settings read through the injected
 * ISettingReader, each with its own fallback value, and logs the result at debug level.
 */
using System;
using log4net;
using System.Reflection;

namespace Velvenor.ZenveVik.Management.Core
{
    /// <summary>
    /// Reads the Windows update polling interval and compliance thresholds from settings. A failed
    /// read is logged and gives null, so callers must handle a missing config.
    /// </summary>
    public class WindowsUpdateManagerConfigReader : IWindowsUpdateManagerConfigReader
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private readonly ISettingReader settingReader;

        public WindowsUpdateManagerConfigReader(ISettingReader settingReader)
        {
            // The reader is not null-checked here, so a null reader only shows up when Read runs,
            // where it is logged and gives null.
            this.settingReader = settingReader;
        }

        public WindowsUpdateManagerConfig Read()
        {
            try
            {
                // Arguments are positional: interval, then global percentage, then company
                // percentage. The fallbacks are 300 for the interval and 100 for each percentage.
                var windowsUpdateManagerConfig = new WindowsUpdateManagerConfig(
                    settingReader.GetValue<int>("WindowsUpdateStateCheckInterval", 300),
                    settingReader.GetValue<int>("WindowsUpdateComplianceGlobalPercentage", 100),
                    settingReader.GetValue<int>("WindowsUpdateComplianceCompanyPercentage", 100)
                );

                Log.DebugFormat("WindowsUpdateManagerConfig read successfully, {0}", windowsUpdateManagerConfig);
                return windowsUpdateManagerConfig;
            }
            catch (Exception ex)
            {
                Log.Error("Read WindowsUpdateManagerConfig failed", ex);
                // Any failure in one of the three reads or in the constructor drops every value,
                // so callers never get a partly filled config.
                return null;
            }
        }
    }
}
