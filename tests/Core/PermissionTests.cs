using System.Collections.Generic;
using System.Linq;
using System.Security.Principal;
using Velvenor.ZenveVik.Management.Common.Permissions;
using Velvenor.ZenveVik.Management.Core;
using Velvenor.ZenveVik.Management.DataAccess;
using Velvenor.ZenveVik.Management.Sccm;
using Xunit;
using Role = Velvenor.ZenveVik.Management.Common.Permissions.Role;

namespace Velvenor.ZenveVik.Tests.Core
{
    /// <summary>
    /// The permission catalogue and built-in Administrator the schema script ships, as the running
    /// server's managers read them.
    /// </summary>
    [Collection("Core")]
    public class PermissionTests
    {
        /// <summary>
        /// A caller in the built-in Windows group Administrators, holding what the Free reader
        /// grants it.
        /// </summary>
        private static WindowsIdentity FreeAdministrator(CoreServer core)
        {
            var granted = new FreePermissionProfileAssignmentReader(core.ConnectionString).ListPermissionProfileAssignments("admin", new[] { "S-1-5-32-544" }, PermissionType.Service);
            return CoreServer.Caller(granted.First().ProfileIDs, granted.Select(x => x.PermissionName).ToArray());
        }

        /// <summary>
        /// A user as the user import stores it (the import always writes the group names).
        /// </summary>
        private static void AddUser(CoreServer core, int resourceID, string uniqueUserName)
        {
            // The server's user import drops every user the site does not hold; it is stopped, after
            // the round it may still be in, so that it cannot drop this one.
            core.Daemon<UserImporter>("userImporter").Stop();
            using (var context = new ZenveVikEntities(core.ConnectionString))
            {
                context.User.Add(new User { ResourceID = resourceID, UniqueUserName = uniqueUserName, GroupMembershipNames = "Domain Users" });
                context.SaveChanges();
            }
        }

        [Fact]
        public void FreeReaderGrantsBuiltInAdministratorsTheServicePermissionsOfTheEdition()
        {
            using (var core = new CoreServer())
            {
                var permissionManager = core.Daemon<IPermissionManagerInternal>("permissionManager");
                var service = permissionManager.ListPermissions().Where(x => x.Type == PermissionType.Service).Select(x => x.Name).ToList();
                Assert.Equal(99, service.Count);
                Assert.Contains("GetServerState", service);
                var profileID = permissionManager.ListProfiles().Single(x => x.BuiltIn && x.Role.Name == "Administrator").ID;

                var reader = new FreePermissionProfileAssignmentReader(core.ConnectionString);
                var granted = reader.ListPermissionProfileAssignments("admin", new[] { "S-1-5-21-7", "S-1-5-32-544" }, PermissionType.Service);
                // The Free edition withholds 24 of them: group, role and profile editing and a few state reads.
                Assert.Equal(service.Count - 24, granted.Count);
                Assert.Empty(granted.Select(x => x.PermissionName).Except(service));
                Assert.DoesNotContain(granted, x => x.PermissionName == "AddRole" || x.PermissionName == "ConfirmStagingStates");
                Assert.All(granted, x => Assert.Equal(new[] { profileID }, x.ProfileIDs));

                Assert.Empty(reader.ListPermissionProfileAssignments("user", new[] { "S-1-5-32-545" }, PermissionType.Service));
            }
        }

        [Fact]
        public void UpdateRoleReplacesPermissionsAndUserManagerReadsUsers()
        {
            using (var core = new CoreServer())
            {
                var permissionManager = core.Daemon<IPermissionManagerInternal>("permissionManager");
                var catalogue = permissionManager.ListPermissions().OrderBy(x => x.ID).ToList();
                var roleID = permissionManager.AddRole(new Role { Name = "Helpdesk", Permissions = catalogue.Take(2).ToList() });

                // Keeps the second permission, drops the first, adds the third.
                var role = permissionManager.GetRole(roleID);
                role.Permissions = catalogue.Skip(1).Take(2).ToList();
                Assert.True(permissionManager.UpdateRole(role));
                Assert.Equal(catalogue.Skip(1).Take(2).Select(x => x.ID), permissionManager.GetRole(roleID).Permissions.Select(x => x.ID).OrderBy(x => x));

                // UserManagerWrapper casts the manager the Daemon hands it to both readers.
                var userManager = core.Daemon<IUserManagerInternal>("userManager");
                // No profile 0: the users the importer brings from the shared site stay out of reach.
                var caller = CoreServer.Caller(new[] { 0 }, "ListUsers", "ListUserInfos");
                Assert.Empty(((IUserReader)userManager).ListUsers(caller).Items);
                Assert.Empty(((IUserInfoReader)userManager).ListUserInfos(caller).Items);
            }
        }

        [Fact]
        public void FreeBuiltInAdministratorListsNewDevicesAndUsers()
        {
            using (var core = new CoreServer())
            {
                var db = core.Daemon<IDBManager>("dbManager");
                DeviceTests.AddDevice(db, DeviceTests.AddNotebookType(db), "NB-001", "00:11:22:33:44:01", null);
                AddUser(core, 21, @"LAB\alice");

                var caller = FreeAdministrator(core);
                var userManager = core.Daemon<IUserManagerInternal>("userManager");
                Assert.Equal(new[] { "NB-001" }, db.ListDeviceInfos(caller, null).Items.Select(x => x.Name));
                Assert.Contains(21, userManager.ListUsers(caller).Items.Select(x => x.ResourceID));
                Assert.Contains(21, userManager.ListUserInfos(caller).Items.Select(x => x.ResourceID));
            }
        }

        [Fact]
        public void FreeUpdateUserKeepsDropsAndAddsPrimaryDevices()
        {
            using (var core = new CoreServer())
            {
                var db = core.Daemon<IDBManager>("dbManager");
                var typeID = DeviceTests.AddNotebookType(db);
                var names = new[] { "PC-001", "PC-002", "PC-003" };
                for (var i = 0; i < names.Length; i++)
                {
                    DeviceTests.AddDevice(db, typeID, names[i], "00:11:22:33:55:0" + i, null);
                }
                DeviceTests.WaitForJobs(core.ConnectionString);
                AddUser(core, 22, @"LAB\bob");
                var caller = FreeAdministrator(core);
                var userManager = core.Daemon<IUserManagerInternal>("userManager");
                var bob = userManager.GetUser(22, caller);
                bob.PrimaryDeviceNames = new List<string> { "PC-001", "PC-002" };
                userManager.UpdateUser(bob, caller);

                // Keeps PC-002, drops PC-001, adds PC-003.
                bob = userManager.GetUser(22, caller);
                bob.PrimaryDeviceNames = new List<string> { "PC-002", "PC-003" };
                userManager.UpdateUser(bob, caller);

                using (var context = new ZenveVikEntities(core.ConnectionString))
                {
                    Assert.Equal(new[] { "PC-002", "PC-003" }, context.UserDeviceRelation.Where(x => x.UserResourceID == 22).Select(x => x.Device.Name).OrderBy(x => x).ToList());
                }
                var sccmProxy = core.Daemon<ISccmProxy>("sccmProxy");
                Assert.Equal(new[] { "PC-002", "PC-003" }, names.Where(x => sccmProxy.ListPrimaryUsers(x).Any(u => u.UniqueUserName == @"LAB\bob")));
            }
        }
    }
}
