using System;
using log4net;
using System.Reflection;

namespace Velvenor.ZenveVik.Management.Core
{
    /// <summary>
    /// Holds the interval for the user provider check. Zero is accepted, because only negative
    /// values are rejected, despite what the exception message says.
    /// </summary>
    public class SccmUserProviderConfig
    {
        public SccmUserProviderConfig(int checkInterval)
        {
            if (checkInterval < 0)
                throw new ArgumentException(string.Format("checkInterval must be greater than 0"));

            CheckInterval = checkInterval;
        }

        public int CheckInterval { get; private set; }

        public override string ToString()
        {
            return string.Format(
                "CheckInterval='{0}'", 
                CheckInterval
            );
        }
    }

    public class SccmUserProviderConfigReader : ISccmUserProviderConfigReader
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private readonly ISettingReader settingReader;

        public SccmUserProviderConfigReader(ISettingReader settingReader)
        {
            this.settingReader = settingReader;
        }

        public SccmUserProviderConfig Read()
        {
            try
            {
                // When "SccmUserProviderCheckInterval" is missing, 600 is used. A negative
                // configured value throws in the constructor and is turned into a null result.
                SccmUserProviderConfig sccmUserProviderConfig = new SccmUserProviderConfig(
                    settingReader.GetValue<int>("SccmUserProviderCheckInterval", 600)
                );

                Log.DebugFormat("SccmUserProviderConfig read successfully, {0}", sccmUserProviderConfig);
                return sccmUserProviderConfig;
            }
            catch (Exception ex)
            {
                Log.Error("Read SccmUserProviderConfig failed", ex);
                return null;
            }
        }
    }
}
