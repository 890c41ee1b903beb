/*
 * Reads named settings from the Setting table and converts the stored value to the requested type
 * with Convert.ChangeType. Each call opens a fresh entities context, so nothing is cached. The
 * one-argument GetValue treats a missing or unconvertible setting as an error and rethrows it. The
 * overload with a default falls back to that default on any failure after the name check.
 */
namespace Velvenor.ZenveVik.Management.Core
{
    using Velvenor.ZenveVik.Management.DataAccess;
    using System;
    using System.Linq;
    using log4net;
    using System.Reflection;

    public class SettingReader: ISettingReader
    {
        private readonly string connectionString;

        public SettingReader( string connectionString)
        {
            if (string.IsNullOrEmpty(connectionString))
            {
                throw new ArgumentException("connectionString");
            }
            this.connectionString = connectionString;
        }

        public T GetValue<T>(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentException("name is null or empty");
            }

            try
            {
                using (ZenveVikEntities entities = new ZenveVikEntities(this.connectionString))
                {
                    // If several rows share the name, the one the query returns first is used.
                    Setting setting = entities.Setting.FirstOrDefault(x => x.Name.Equals(name));
                    if (setting == null)
                    {
                        throw new ArgumentException(string.Format("setting '{0}' not found", name));
                    }
                    else
                    {
                        // Conversion follows Convert.ChangeType: a stored "3" read as int gives 3,
                        // while "abc" throws FormatException, which is logged and rethrown.
                        return (T)Convert.ChangeType(setting.Value, typeof(T));
                    }
                }
            }
            catch (Exception x)
            {
                string msg = string.Format("read setting '{0}' failed", name);
                Log.Error(msg, x);
                throw;
            }
        }

        public T GetValue<T>(string name, T defaultValue)
        {
            // The name check sits outside the try block, so a null or empty name throws even in
            // this overload, which otherwise returns the default.
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentException("name is null or empty");
            }

            try
            {
                using (ZenveVikEntities entities = new ZenveVikEntities(this.connectionString))
                {
                    Setting setting = entities.Setting.FirstOrDefault(x => x.Name.Equals(name));
                    if (setting == null)
                    {
                        // A missing setting is logged at Info. Database or conversion errors go to
                        // the catch and are logged at Warn.
                        Log.InfoFormat("setting '{0}' not found, use default value '{1}'", name, defaultValue);
                        return defaultValue;
                    }
                    else
                    {
                        return (T)Convert.ChangeType(setting.Value, typeof(T));
                    }
                }
            }
            catch (Exception x)
            {
                string msg = string.Format("read setting '{0}' failed, use default value '{1}'", name, defaultValue);
                Log.Warn(msg, x);
                return defaultValue;
            }
        }

        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    }
}
