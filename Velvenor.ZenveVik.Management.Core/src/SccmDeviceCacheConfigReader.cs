using System;
using log4net;
using System.Reflection;

namespace Velvenor.ZenveVik.Management.Core
{
    /// <summary>
    /// Reads the device cache polling interval from settings. A failed read is logged and gives
    /// null, so callers must handle a missing config.
    /// </summary>
    public class SccmDeviceCacheConfigReader : ISccmDeviceCacheConfigReader
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private readonly ISettingReader settingReader;

        public SccmDeviceCacheConfigReader(ISettingReader settingReader)
        {
            this.settingReader = settingReader;
        }

        public SccmDeviceCacheConfig Read()
        {
            try
            {
                // When "SccmDeviceCacheCheckInterval" is absent, 10 is used. Any exception from
                // the setting reader or the constructor lands in the catch below.
                var sccmDeviceCacheConfig = new SccmDeviceCacheConfig(
                    settingReader.GetValue<int>("SccmDeviceCacheCheckInterval", 10)
                );

                Log.DebugFormat("SccmDeviceCacheConfig read successfully, {0}", sccmDeviceCacheConfig);
                return sccmDeviceCacheConfig;
            }
            catch (Exception ex)
            {
                Log.Error("Read SccmDeviceCacheConfig failed", ex);
                return null;
            }
        }
    }
}
