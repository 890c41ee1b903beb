/*
 * Builds a DeviceStateMonitorConfig from the DeviceStateCheckInterval setting, passing 30 to the
 * setting reader as the default. Any failure, including a negative value rejected by the config
 * constructor, is logged and turned into a null return, so callers must handle null.
 */
using System;
using System.Reflection;
using log4net;

namespace Velvenor.ZenveVik.Management.Core
{
    public class DeviceStateMonitorConfigReader : IDeviceStateMonitorConfigReader
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private readonly ISettingReader settingReader;

        public DeviceStateMonitorConfigReader(ISettingReader settingReader)
        {
            this.settingReader = settingReader;
        }

        public DeviceStateMonitorConfig Read()
        {
            try
            {
                var deviceStateMonitorConfig = new DeviceStateMonitorConfig(settingReader.GetValue<int>("DeviceStateCheckInterval", 30));

                Log.DebugFormat("DeviceStateMonitorConfig read successfully, {0}", deviceStateMonitorConfig);

                return deviceStateMonitorConfig;
            }
            catch (Exception ex)
            {
                Log.Error("Read DeviceStateMonitorConfig failed", ex);
            }
            return null;
        }
    }
}
