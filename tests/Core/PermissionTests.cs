using System.Linq;
using Velvenor.ZenveVik.Management.Common.Permissions;
using Velvenor.ZenveVik.Management.Core;
using Xunit;

namespace Velvenor.ZenveVik.Tests.Core
{
    /// <summary>
    /// The permission catalogue and built-in Administrator the schema script ships, as the running
    /// server's managers read them.
    /// </summary>
    [Collection("Core")]
    public class PermissionTests
    {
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
                var caller = CoreServer.Caller(new[] { 1 }, "ListUsers", "ListUserInfos");
                Assert.Empty(((IUserReader)userManager).ListUsers(caller).Items);
                Assert.Empty(((IUserInfoReader)userManager).ListUserInfos(caller).Items);
            }
        }
    }
}
