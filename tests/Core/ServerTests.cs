/*
 * Starts the management server through the CoreServer helper and checks its startup, refusal and
 * license-expiry behaviour against fresh test databases. The trial test reads private fields
 * through Daemon<T> and reflection to see which daemon and subsystems run. It then checks the
 * database both while the server is up and after it is disposed. The revision test changes the
 * database with plain SQLite before configuring and starting a server by hand, and expects nothing
 * to be written. The expiry test invokes the server's private handler directly instead of waiting
 * for the license monitor.
 */
using System;
using System.Data.SQLite;
using System.Data.Entity.Core.EntityClient;
using System.Linq;
using System.Reflection;
using SqlServerStandIn;
using Velvenor.ZenveVik.Management.Common;
using Velvenor.ZenveVik.Management.Common.Licensing;
using Velvenor.ZenveVik.Management.Core;
using Velvenor.ZenveVik.Management.DataAccess;
using Velvenor.ZenveVik.Tests.DataAccess;
using Xunit;

namespace Velvenor.ZenveVik.Tests.Core
{
    [Collection("Core")]
    public class ServerTests
    {
        [Fact]
        public void StartsTrialEditionRegistersAndStopsCleanly()
        {
            string connectionString;
            using (var core = new CoreServer())
            {
                connectionString = core.ConnectionString;
                var license = core.Server.LicenseManager.GetLicenseInfo();
                Assert.Equal(EditionType.Free, license.EditionType);
                Assert.True(license.IsValid);
                // The trial lasts exactly thirty days from its start.
                Assert.Equal(license.LicenseStart.AddDays(30), license.LicenseEnd);
                // The start is compared with the date part of UTC now, so it carries no time of
                // day.
                Assert.Equal(DateTime.UtcNow.Date, license.LicenseStart);
                // Reads the server's private "daemon" field by reflection; a valid trial must
                // leave a Daemon instance there.
                Assert.IsType<Daemon>(typeof(ZenveVikServer).GetField("daemon", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(core.Server));
                // Every subsystem is switched on.
                Assert.True(core.Daemon<IPermissionManagerInternal>("permissionManager").Enabled);
                Assert.True(core.Daemon<WorkerThreadPool>("workerThreadPool").Enabled);
                Assert.True(core.Daemon<DeviceImportManager>("deviceImportManager").Enabled);

                using (var context = new ZenveVikEntities(connectionString))
                {
                    // While the server runs there is exactly one RuntimeInfo row; the check after
                    // the using block shows that disposing the server removes it.
                    Assert.Equal(1, context.RuntimeInfo.Count());
                    // The trial's start is kept in the Setting table, not in the clear.
                    var installDate = context.Setting.Single(x => x.Name == "InstallData").Value;
                    // Today's date in yyyy-MM-dd form must not appear anywhere in the stored
                    // value.
                    Assert.DoesNotContain(DateTime.UtcNow.ToString("yyyy-MM-dd"), installDate);
                }
            }

            using (var context = new ZenveVikEntities(connectionString))
            {
                Assert.Equal(0, context.RuntimeInfo.Count());
            }
        }

        [Fact]
        public void RefusesDatabaseOfAnotherRevision()
        {
            // Port 0 lets the listener take any free port, read back later through listener.Port.
            var listener = new TdsListener(0, "13.0.5026");
            listener.Start();
            try
            {
                var connectionString = TestDatabase.Create();
                // The revision is changed with plain SQLite on the provider part of the entity
                // connection string, bypassing the entity model.
                using (var connection = new SQLiteConnection(new EntityConnectionStringBuilder(connectionString).ProviderConnectionString))
                {
                    connection.Open();
                    using (var command = new SQLiteCommand("UPDATE Revision SET RevisionNumber = 143", connection))
                        command.ExecuteNonQuery();
                }
                // Only configures, without constructing CoreServer, so the server can be created
                // and started by hand and its failure observed.
                CoreServer.Configure(connectionString, listener.Port);

                var server = ZenveVikServerFactory.CreateZenveVikServer();
                // Any exception type passes; only the refusal matters.
                Assert.ThrowsAny<Exception>(() => server.Start());

                using (var context = new ZenveVikEntities(connectionString))
                {
                    // Neither a RuntimeInfo row nor an InstallData setting is written, so the
                    // refusal comes before the server registers itself or records the trial's
                    // install date.
                    Assert.Equal(0, context.RuntimeInfo.Count());
                    Assert.False(context.Setting.Any(x => x.Name == "InstallData"));
                }
            }
            finally
            {
                // Stopped in finally so a failed assertion doesn't leave the listener's port open.
                listener.Stop();
            }
        }

        [Fact]
        public void ExpiredLicenseSwapsInDaemonNotLicensed()
        {
            using (var core = new CoreServer())
            {
                // What the license monitor raises when the license end has passed.
                typeof(ZenveVikServer).GetMethod("OnLicenseExpired", BindingFlags.Instance | BindingFlags.NonPublic)
                    .Invoke(core.Server, new object[] { null, EventArgs.Empty });

                // After expiry, device, device type and server-state calls alike throw
                // EcmServerException with error code LICENSE_EXPIRED.
                Assert.Equal("LICENSE_EXPIRED", Assert.Throws<EcmServerException>(() => core.Server.DeviceManager.GetDevice(1)).ErrorCode);
                Assert.Equal("LICENSE_EXPIRED", Assert.Throws<EcmServerException>(() => core.Server.DeviceTypeManager.CreateDeviceTypeTemplate()).ErrorCode);
                Assert.Equal("LICENSE_EXPIRED", Assert.Throws<EcmServerException>(() => core.Server.GetServerState()).ErrorCode);
            }
        }
    }
}
