using System;
using log4net;
using System.Reflection;
using Velvenor.ZenveVik.Management.Sccm;

namespace Velvenor.ZenveVik.Management.Core
{
    public class SccmProxyConfigReader : ISccmProxyConfigReader
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private readonly ISettingReader settingReader;
        private readonly AppConfig appConfig;

        public SccmProxyConfigReader(ISettingReader settingReader, AppConfig appConfig)
        {
            this.settingReader = settingReader;
            this.appConfig = appConfig;
        }

        /// <summary>
        /// Builds the SCCM connection settings. Host, user, password and connection string come
        /// from AppConfig, and only the command timeout comes from the setting store.
        /// </summary>
        public SccmProxyConfig Read()
        {
            try
            {
                // A configured value of 0, or a missing setting (which defaults to 0), leaves the
                // timeout null rather than passing 0 on. For example, CMCommandTimeout=30 gives
                // 30, and CMCommandTimeout=0 gives null.
                int? cmCommandTimeout = null;
                int cmCommandTimeoutConfig = settingReader.GetValue<int>("CMCommandTimeout", 0);

                if (cmCommandTimeoutConfig != 0)
                    cmCommandTimeout = cmCommandTimeoutConfig;

                SccmProxyConfig sccmProxyConfig = new SccmProxyConfig(
                    appConfig.CMWmiHostName,
                    appConfig.CMWmiUserName,
                    appConfig.CMWmiPassword,
                    appConfig.CMConnectionString,
                    cmCommandTimeout
                );

                Log.DebugFormat("SccmProxyConfig read successfully, {0}", sccmProxyConfig);

                return sccmProxyConfig;
            }
            catch (Exception ex)
            {
                // Errors are swallowed here, so a bad setting makes Read return null instead of
                // throwing.
                Log.Error("Read SccmProxyConfig failed", ex);
                return null;
            }                
        }
    }
}
