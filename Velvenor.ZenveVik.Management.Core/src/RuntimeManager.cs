/*
 * Keeps a registration row in RuntimeInfo that identifies the running process by host name,
 * executable path and a three-part version string. The constructor captures these identity values
 * once, and Register and Unregister both compare against them. Register inserts the row or
 * confirms it, and throws when a different process is recorded. Unregister deletes only the
 * matching row. GetVersionInfo reports the assembly version together with the interface version
 * constant.
 */
namespace Velvenor.ZenveVik.Management.Core
{
    using log4net;
    using Velvenor.ZenveVik.Management.Common.Runtime;
    using Velvenor.ZenveVik.Management.DataAccess;
    using System;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Reflection;


    internal class RuntimeManager : IRuntimeManagerInternal
    {
        private const int InterfaceVersion = 3;

        private readonly string dbConnection;
        private readonly string hostName;
        private readonly string path;
        private readonly Version version;

        public RuntimeManager(string dbConnection)
        {
            this.dbConnection = dbConnection;
            this.hostName = Dns.GetHostName();

            AppDomain appDomain = AppDomain.CurrentDomain;
            // The location part of the identity is the base directory combined with the app
            // domain's friendly name.
            this.path = Path.Combine(appDomain.BaseDirectory, appDomain.FriendlyName);

            Assembly assembly = Assembly.GetExecutingAssembly();
            this.version = assembly.GetName().Version;
        }

        public bool Register()
        {
            try
            {
                Log.Debug("Register instance");
                using (ZenveVikEntities entities = new ZenveVikEntities(dbConnection))
                {
                    string s = this.version.ToString(InterfaceVersion);

                    // Only the first row is inspected. If its host, path or version differs
                    // (case-sensitive string comparison), Register throws. If all three match, the
                    // row is left as it is and false is returned. Only an empty table leads to an
                    // insert and a return of true.
                    RuntimeInfo runtimeInfo = entities.RuntimeInfo.FirstOrDefault();
                    if (runtimeInfo != null)
                    {
                        if (!runtimeInfo.HostName.Equals(this.hostName) || !runtimeInfo.Path.Equals(this.path) || !runtimeInfo.Version.Equals(s))
                        {
                            throw new Exception(string.Format("An other instance is currently running, HostName='{0}' Path='{1}' Version='{2}'",
                                runtimeInfo.HostName, runtimeInfo.Path, runtimeInfo.Version));
                        }
                        else
                        {
                            Log.Debug("Register instance done");

                            return false; // nothing todo, there are already records for this module
                        }
                    }

                    runtimeInfo = new RuntimeInfo()
                    {
                        HostName = this.hostName,
                        Path = this.path,
                        Version = s
                    };

                    entities.RuntimeInfo.Add(runtimeInfo);
                    entities.SaveChanges();

                    Log.Debug("Register instance done");
                }

                return true;
            }
            catch (Exception x)
            {
                Log.Error("Register failed", x);
                throw;
            }
        }

        public void Unregister()
        {
            try
            {
                Log.Debug("Unregister");
                string versionString = this.version.ToString(InterfaceVersion);
                using (ZenveVikEntities entities = new ZenveVikEntities(this.dbConnection))
                {
                    // Only a row that matches all three identity values is removed, so another
                    // process's registration is left in place.
                    RuntimeInfo runtimeInfo = entities.RuntimeInfo.FirstOrDefault(x =>
                        x.HostName.Equals(this.hostName) &&
                        x.Path.Equals(this.path) &&
                        x.Version.Equals(versionString));

                    if (runtimeInfo != null)
                    {
                        entities.RuntimeInfo.Remove(runtimeInfo);
                        entities.SaveChanges();
                    }

                    Log.Debug("Unregister done");
                }
            }
            catch (Exception x)
            {
                // Failures are logged as warnings and not passed to the caller, so shutdown code
                // can call Unregister without handling errors.
                Log.Warn("Unregister failed", x);
                // no throw
            }
        }

        public VersionInfo GetVersionInfo()
        {
            return new VersionInfo(this.version, InterfaceVersion);
        }

        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    }
}
