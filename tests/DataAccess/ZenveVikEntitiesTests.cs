/*
 * Runs entity reads and writes, a raw SQL statement and a manager-level duplicate check against
 * fresh databases from TestDatabase.Create. The read-back test writes in one context and reads in
 * a second one on the same connection string. That way the values come from the database rather
 * than from the first context's tracked objects.
 */
using System;
using System.Linq;
using Velvenor.ZenveVik.Management.Common;
using Velvenor.ZenveVik.Management.Core;
using Velvenor.ZenveVik.Management.DataAccess;
using Xunit;

namespace Velvenor.ZenveVik.Tests.DataAccess
{
    /// <summary>
    /// ZenveVikEntities on a fresh database made from the shipped script, through the shipped
    /// mapping and the App.config provider settings.
    /// </summary>
    public class ZenveVikEntitiesTests
    {
        [Fact]
        public void Device_WrittenWithTypeAndSharedIdState_IsReadBack()
        {
            var connectionString = TestDatabase.Create();
            using (var context = new ZenveVikEntities(connectionString))
            {
                var device = new Device { Name = "PC01", SMBiosGuid = Guid.NewGuid(), CreationTime = DateTime.Now, DeviceType = new DeviceType { Name = "Laptop", CreationTime = DateTime.Now } };
                // The state gets no ID of its own; after saving it carries the device's ID, as the
                // read-back asserts.
                device.DeviceState = new DeviceState { State = 2, RefreshTime = DateTime.Now };
                context.Device.Add(device);
                context.SaveChanges();
            }

            using (var context = new ZenveVikEntities(connectionString))
            {
                // Include loads both related rows in the same query so they are present once read.
                var device = context.Device.Include("DeviceType").Include("DeviceState").Single();
                Assert.Equal("PC01", device.Name);
                Assert.Equal("Laptop", device.DeviceType.Name);
                Assert.Equal(device.ID, device.DeviceState.ID);
                Assert.Equal(2, device.DeviceState.State);
            }
        }

        [Fact]
        public void TruncateTable_OfSoftwareManager_EmptiesTheTable()
        {
            using (var context = new ZenveVikEntities(TestDatabase.Create()))
            {
                context.SoftwareDeploymentState.Add(new SoftwareDeploymentState { DeviceName = "PC01", RefreshTime = DateTime.Now, NumSuccess = 1 });
                context.SaveChanges();

                // The statement runs as raw SQL through the context's provider, not through the
                // entity model.
                context.Database.ExecuteSqlCommand("TRUNCATE TABLE SoftwareDeploymentState");

                Assert.False(context.SoftwareDeploymentState.Any());
            }
        }

        /// <summary>
        /// Names compare without case, as under SQL Server's default collation.
        /// </summary>
        [Fact]
        public void NamesDifferingOnlyInCase_AreTheSame()
        {
            // RoleManager takes a connection string and works on its own fresh database.
            var roleManager = new RoleManager(TestDatabase.Create());
            roleManager.AddRole(new Management.Common.Permissions.Role { Name = "Helpdesk" });

            // A second role whose name differs only in letter case is refused with the error code
            // ROLE_NAME_ALREADY_EXISTS.
            var ex = Assert.Throws<EcmServerException>(() => roleManager.AddRole(new Management.Common.Permissions.Role { Name = "helpdesk" }));
            Assert.Equal("ROLE_NAME_ALREADY_EXISTS", ex.ErrorCode);

            // A name filter that ignores case, as the web console looks a device up by name.
            var filter = new FilterSet { Filters = { new Filter { PropertyName = "Name", Option = FilterOption.Equal, Value = "nb-001", IgnoreCase = true } } };
            // The Filter extension with IgnoreCase set matches the value "nb-001" against the name
            // "NB-001".
            Assert.Single(new[] { new Management.Common.Devices.DeviceInfo { Name = "NB-001" } }.Filter(filter));
        }
    }
}
