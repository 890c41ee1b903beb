using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Reflection;
using System.Security.Claims;
using System.Security.Principal;
using Newtonsoft.Json;
using SqlServerStandIn;
using Velvenor.ZenveVik.Management.Core;
using Velvenor.ZenveVik.Tests.DataAccess;
using Xunit;

namespace Velvenor.ZenveVik.Tests.Core
{
    /// <summary>
    /// The Core tests share the process-wide configuration the server reads, so they run one after
    /// another.
    /// </summary>
    [CollectionDefinition("Core")]
    public class CoreCollection
    {
    }

    /// <summary>
    /// A management server started the way its host starts it: a fresh database from DataAccess's script,
    /// the site database stand-in on 127.0.0.1, the settings of App.config.
    /// </summary>
    public sealed class CoreServer : IDisposable
    {
        public CoreServer()
        {
            Listener = new TdsListener(0, "13.0.5026");
            Listener.Start();
            ConnectionString = TestDatabase.Create();
            Configure(ConnectionString, Listener.Port);
            Directory.CreateDirectory(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ConfigurationManager.AppSettings["ImportManagerWorkDir"]));

            Server = ZenveVikServerFactory.CreateZenveVikServer();
            Server.Start();
        }

        public TdsListener Listener { get; private set; }

        public string ConnectionString { get; private set; }

        public IZenveVikServerInternal Server { get; private set; }

        /// <summary>
        /// The running daemon's field of that name: the instances the Daemon built.
        /// </summary>
        public T Daemon<T>(string field)
        {
            var daemon = typeof(ZenveVikServer).GetField("daemon", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Server);
            return (T)daemon.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(daemon);
        }

        /// <summary>
        /// The caller as the authentication manager leaves it: one permission claim per permission
        /// name, carrying the profile IDs that grant it.
        /// </summary>
        public static WindowsIdentity Caller(IEnumerable<int> profileIDs, params string[] permissionNames)
        {
            var identity = WindowsIdentity.GetCurrent();
            foreach (var permissionName in permissionNames)
            {
                var claim = new Claim("ZenveVikServicePermission", permissionName);
                claim.Properties.Add("ProfileIDs", JsonConvert.SerializeObject(profileIDs));
                identity.AddClaim(claim);
            }
            return identity;
        }

        /// <summary>
        /// Points the connection strings of App.config at this run's database and site database.
        /// </summary>
        public static void Configure(string connectionString, int siteDatabasePort)
        {
            SetConnectionString("ZenveVikEntities", connectionString);
            SetConnectionString("CMConnectionString", string.Format("Data Source=127.0.0.1,{0};Initial Catalog=CM_ZV1;User ID=cmreader;Password=secret;Connect Timeout=5", siteDatabasePort));
        }

        private static void SetConnectionString(string name, string value)
        {
            var settings = ConfigurationManager.ConnectionStrings[name];
            // Loaded configuration is read-only (Mono's field, then the .NET Framework's).
            var readOnly = typeof(ConfigurationElement).GetField("readOnly", BindingFlags.Instance | BindingFlags.NonPublic)
                ?? typeof(ConfigurationElement).GetField("_bReadOnly", BindingFlags.Instance | BindingFlags.NonPublic);
            readOnly.SetValue(settings, false);
            settings.ConnectionString = value;
        }

        public void Dispose()
        {
            Server.Stop();
            Listener.Stop();
        }
    }
}
