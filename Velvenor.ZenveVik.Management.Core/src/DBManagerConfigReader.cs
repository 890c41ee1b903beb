using Velvenor.ZenveVik.Management.Common;
using log4net;
using System;
using System.Reflection;

namespace Velvenor.ZenveVik.Management.Core
{
    public class DBManagerConfigReader : IDBManagerConfigReader
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private readonly ISettingReader settingReader;

        public DBManagerConfigReader(ISettingReader settingReader)
        {
            this.settingReader = settingReader;
        }

        /// <summary>
        /// Missing setting defaults to true. Any read error is logged and null is returned, so
        /// callers must handle null.
        /// </summary>
        public DBManagerConfig Read()
        {
            try
            {
                var config = new DBManagerConfig(
                        refreshAllSystemCollection: settingReader.GetValue<bool>("RefreshAllSystemCollection", true)
                    );

                Log.DebugFormat("DBManagerConfig read successfully, {0}", config);

                return config;
            }
            catch (Exception ex)
            {
                Log.Error("Read DBManagerConfig failed", ex);
                return null;
            }
        }
    }
}
