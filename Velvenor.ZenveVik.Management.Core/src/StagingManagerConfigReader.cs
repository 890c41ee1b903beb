/*
 * Builds a StagingManagerConfig from named settings through an ISettingReader, passing a fallback
 * value for each setting. Any exception, including the ArgumentException the config throws for a
 * negative value, is logged and turned into a null return, so callers must handle null.
 */
using System;
using log4net;

namespace Velvenor.ZenveVik.Management.Core
{
    public class StagingManagerConfigReader : IStagingManagerConfigReader
    {
        #region Attributes
        private static readonly ILog Log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        private readonly ISettingReader settingReader;
        #endregion

        #region Constructor
        public StagingManagerConfigReader(ISettingReader settingReader)
        {
            this.settingReader = settingReader;
        }
        #endregion

        #region Public methods

        public StagingManagerConfig Read()
        {
            try
            {
                // Fallbacks: 30 for the check interval, 86400 and 7200 for the two staging
                // timeouts (24 and 2 hours if read as seconds, as the inline notes say), and 900
                // for the membership wait.
                int checkInterval = settingReader.GetValue("StagingStateCheckInterval", 30);
                int stagingStartTimeout = settingReader.GetValue("StagingStartTimeout", 86400); // 24 hours
                int stagingTimeout = settingReader.GetValue("StagingTimeout", 7200);//2 hours
                int waitingForCollectionMembershipTimeout = settingReader.GetValue("WaitingForCollectionMembershipTimeout", 900);
                // The boolean overload is used here, and refreshing defaults to on.
                bool refreshStagingCollection = settingReader.GetValue("RefreshStagingCollection", true);

                StagingManagerConfig config = new StagingManagerConfig(checkInterval, stagingStartTimeout, stagingTimeout, waitingForCollectionMembershipTimeout, refreshStagingCollection);

                Log.DebugFormat("StagingMonitorConfig read successfully, {0}", config);

                return config;
            }
            catch (Exception e)
            {
                Log.Error("Read StagingMonitorConfig failed", e);
                return null;
            }
        }
        #endregion
    }
}
