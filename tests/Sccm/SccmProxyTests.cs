/*
 * Runs the SCCM proxy and device provider against a TdsListener started once for the class. The
 * effects are checked by reading site objects directly through a WQL connection.
 * SiteDatabaseFixture owns the listener and builds the connection string from the port it got;
 * each test makes a proxy from Config and disposes it at the end. Device import, machine
 * variables, collection membership rules and site metadata are covered, including refusals and a
 * port with nothing listening.
 */
using System;
using System.Linq;
using System.Threading;
using Microsoft.ConfigurationManagement.ManagementProvider;
using Microsoft.ConfigurationManagement.ManagementProvider.WqlQueryEngine;
using SqlServerStandIn;
using Velvenor.ZenveVik.Management.Sccm;
using Xunit;

namespace Velvenor.ZenveVik.Tests.Sccm
{
    /// <summary>
    /// Starts the site database stand-in on a free port of 127.0.0.1 for the tests of this class.
    /// </summary>
    public sealed class SiteDatabaseFixture : IDisposable
    {
        public SiteDatabaseFixture()
        {
            // Port 0 lets the listener take any free port; the actual port is read from
            // Listener.Port.
            Listener = new TdsListener(0, "13.0.5026");
            Listener.Start();
        }

        public TdsListener Listener { get; private set; }

        /// <summary>
        /// Rebuilt on every read from the listener's port; it uses a SQL login rather than
        /// integrated security, which GetMetaData reports.
        /// </summary>
        public string ConnectionString
        {
            get { return string.Format("Data Source=127.0.0.1,{0};Initial Catalog=CM_ZV1;User ID=cmreader;Password=secret;Connect Timeout=5", Listener.Port); }
        }

        public void Dispose()
        {
            // Stops the listener once, after all tests of the class.
            Listener.Stop();
        }
    }

    /// <summary>
    /// IClassFixture gives every test of this class the same fixture and listener.
    /// </summary>
    public class SccmProxyTests : IClassFixture<SiteDatabaseFixture>
    {
        private readonly SiteDatabaseFixture database;
        // Every server name reaches the one site of the SccmSiteFile setting, which the site database
        // stand-in reads: the device names here are used by no other test.
        private readonly string siteServer = "site-" + Guid.NewGuid().ToString("N");

        public SccmProxyTests(SiteDatabaseFixture database)
        {
            this.database = database;
        }

        /// <summary>
        /// A new config on each read, using this instance's site server name and the fixture's
        /// connection string; the other arguments are null.
        /// </summary>
        private SccmProxyConfig Config
        {
            get { return new SccmProxyConfig(siteServer, null, null, database.ConnectionString, null); }
        }

        /// <summary>
        /// Reads a site object without going through the proxy, so a test sees what the proxy
        /// actually stored.
        /// </summary>
        private IResultObject GetSiteInstance(string path)
        {
            var connection = new WqlConnectionManager(new SmsNamedValuesDictionary());
            connection.Connect(siteServer);
            return connection.GetInstance(path);
        }

        [Fact]
        public void AddDeviceImportsMachineAndReusesOrRejectsIt()
        {
            var guid = Guid.NewGuid();
            using (var proxy = SccmProxyFactory.Create(Config))
            {
                bool created;
                // A new device gets a resource ID, and created is set to true.
                var resourceID = proxy.AddDevice("PC01", "00:11:22:33:44:55", guid, null, out created);
                Assert.True(created);

                var machine = GetSiteInstance(string.Format("SMS_R_System.ResourceID='{0}'", resourceID));
                Assert.Equal("PC01", machine["NetbiosName"].StringValue);

                // Same name and identifiers: the record is read back and reused.
                Assert.Equal(resourceID, proxy.AddDevice("pc01", "00:11:22:33:44:55", guid, null, out created));
                Assert.False(created);

                // The MAC address belongs to another device.
                var ex = Assert.Throws<SccmException>(() => proxy.AddDevice("PC02", "00:11:22:33:44:55", null, null, out created));
                Assert.Contains("already used for Device 'PC01'", ex.Message);
            }
        }

        [Fact]
        public void AddDeviceSetsMachineVariables()
        {
            var guid = Guid.NewGuid();
            using (var proxy = SccmProxyFactory.Create(Config))
            using (var provider = SccmDeviceProviderFactory.Create(Config, string.Empty, 1))
            {
                bool created;
                // After both calls, Site holds "B" under the later spelling "site", Lang is added
                // and OSDRole is kept, as the final assertion checks.
                var resourceID = proxy.AddDevice("PC10", null, guid, new[] { new DeviceVariableItem { Name = "OSDRole", Value = "Kiosk" }, new DeviceVariableItem { Name = "Site", Value = "A" } }, out created);
                // Existing variables are overwritten by name (ignoring case), new ones appended.
                proxy.AddDevice("PC10", null, guid, new[] { new DeviceVariableItem { Name = "site", Value = "B" }, new DeviceVariableItem { Name = "Lang", Value = "de" } }, out created);

                provider.Start();
                SccmDevice device = null;
                // The provider fills its data in the background, so this polls every 100 ms for up
                // to 100 tries, about ten seconds, until the device appears.
                for (var i = 0; i < 100 && device == null; i++)
                {
                    Thread.Sleep(100);
                    device = provider.GetSccmDevice(resourceID);
                }

                Assert.NotNull(device);
                Assert.True(device.Synchronized);
                Assert.Equal(guid, device.SMBiosGuid);
                // Sorted before comparing, since the order the provider returns is not asserted.
                Assert.Equal(new[] { "Lang=de", "OSDRole=Kiosk", "site=B" }, device.DeviceVariables.Select(x => x.Name + "=" + x.Value).OrderBy(x => x));
                provider.Stop();
            }
        }

        [Fact]
        public void AddsAndDeletesCollectionMembershipRules()
        {
            using (var proxy = SccmProxyFactory.Create(Config))
            {
                Assert.True(proxy.AddUsersToCollection("SMS00002", 2063597569));

                var rules = GetSiteInstance("SMS_Collection.CollectionID='SMS00002'").GetArrayItems("CollectionRules");
                var rule = Assert.Single(rules);
                Assert.Equal("SMS_R_User", rule["ResourceClassName"].StringValue);
                // The rule stores the user's resource ID as given, with the class SMS_R_User.
                Assert.Equal(2063597569, rule["ResourceID"].IntegerValue);

                // A rule is deleted when the site database lists it.
                Assert.True(proxy.DeleteUsersFromCollection("SMS00002", 2063597569));
                Assert.Empty(GetSiteInstance("SMS_Collection.CollectionID='SMS00002'").GetArrayItems("CollectionRules"));

                // An unknown collection ID makes the call throw rather than return false.
                Assert.Throws<SccmException>(() => proxy.AddUsersToCollection("XYZ00099", 2063597569));
            }
        }

        [Fact]
        public void GetMetaDataReadsSiteAndDatabase()
        {
            using (var proxy = SccmProxyFactory.Create(Config))
            {
                var metaData = proxy.GetMetaData();

                Assert.Equal("ZV1", metaData.ConnectedSiteCode);
                Assert.Equal(siteServer, metaData.ServerName);
                Assert.Equal("127.0.0.1," + database.Listener.Port, metaData.SqlDataSource);
                Assert.Equal("CM_ZV1", metaData.SqlDatabase);
                // The listener was given "13.0.5026"; the metadata reports it as "13.00.5026".
                Assert.Equal("13.00.5026", metaData.SqlServerVersion);
                Assert.False(metaData.SqlConnectionStringIntegratedSecurityEnabled);
            }

            // Without the site database the call fails.
            var closed = new TdsListener(0, "13.0.5026");
            closed.Start();
            var port = closed.Port;
            closed.Stop();
            // Connect Timeout is 2 here so the failing connection gives up sooner.
            var config = new SccmProxyConfig(siteServer, null, null, string.Format("Data Source=127.0.0.1,{0};Initial Catalog=CM_ZV1;User ID=cmreader;Password=secret;Connect Timeout=2", port), null);
            using (var proxy = SccmProxyFactory.Create(config))
            {
                Assert.Throws<SccmException>(() => proxy.GetMetaData());
            }
        }
    }
}
