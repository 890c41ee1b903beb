/*
 * Checks the web console's permission logic against principals built by hand. SignIn puts a claims
 * principal on Thread.CurrentPrincipal and Permission builds a claim of PermissionManager's
 * permission type carrying a list of profile IDs, so these tests and ModelConversionTests can set
 * up a user in one line. The tests call PermissionManager's checks with an explicit principal, run
 * WebClientClaims.Authenticate against a server faked with Fake, and convert device types to read
 * their row action states.
 */
using System;
using System.Collections.Generic;
using System.Security.Claims;
using System.Threading;
using Velvenor.ZenveVik.Management.Common;
using Velvenor.ZenveVik.Management.Common.Licensing;
using Velvenor.ZenveVik.Management.Common.Permissions;
using Velvenor.ZenveVik.Management.Webpage.Areas.UserDevice.Controllers;
using Velvenor.ZenveVik.Management.Webpage.Controllers;
using Velvenor.ZenveVik.Management.Webpage.Helpers;
using Velvenor.ZenveVik.Management.Webpage.Models;
using Xunit;

namespace Velvenor.ZenveVik.Tests.Webpage
{
    /// <summary>
    /// The console's permission checks: an action is open through the permissions its controller
    /// maps it to, and row actions follow the profiles that grant a permission.
    /// </summary>
    public class PermissionTests
    {
        /// <summary>
        /// Returns the principal and also makes it the thread's current one, so code that reads
        /// Thread.CurrentPrincipal sees it; each call replaces the one before. Giving the identity
        /// an authentication type makes it count as authenticated.
        /// </summary>
        internal static ClaimsPrincipal SignIn(params Claim[] permissions)
        {
            var principal = new ClaimsPrincipal(new ClaimsIdentity(permissions, "Test"));
            Thread.CurrentPrincipal = principal;
            return principal;
        }

        /// <summary>
        /// The profile IDs go into the claim's Properties as bracketed list text such as "[2, 7]";
        /// the default "[1]" names a single profile.
        /// </summary>
        internal static Claim Permission(string name, string profileIDs = "[1]")
        {
            var claim = new Claim(PermissionManager.PermissionClaimType, name);
            claim.Properties[PermissionManager.ProfileIDsProperty] = profileIDs;
            return claim;
        }

        [Fact]
        public void ActionIsOpenOnlyThroughThePermissionItsControllerMapsItTo()
        {
            var user = SignIn(Permission("Home_Index"));
            // This second SignIn leaves nobody as the thread's principal, but every check below
            // passes its principal explicitly, so both stay usable.
            var nobody = SignIn(Permission("Device_Index"));

            Assert.True(PermissionManager.CheckControllerAccess(user, "Home", typeof(HomeController), "changeculture"));
            Assert.False(PermissionManager.CheckControllerAccess(nobody, "Home", typeof(HomeController), "Index"));
            // An action the controller does not map is refused even to a holder of its permissions.
            Assert.False(PermissionManager.CheckControllerAccess(user, "Home", typeof(HomeController), "Delete"));
            // A controller that maps no permission is open to a signed-in user only.
            Assert.True(PermissionManager.CheckControllerAccess(nobody, "Settings", typeof(SettingsController), "Index"));
            // A ClaimsIdentity built without an authentication type is not authenticated, so this
            // principal is refused even on a controller that maps no permission.
            Assert.False(PermissionManager.CheckControllerAccess(new ClaimsPrincipal(new ClaimsIdentity()), "Settings", typeof(SettingsController), "Index"));
        }

        [Fact]
        public void ClaimsBuiltFromTheServersAnswersAreReadByThePages()
        {
            // The server's answer: one web-client permission granted through profile 3, plus
            // profile settings and a licence that Authenticate is expected to carry into the
            // user's claims.
            var assignment = new PermissionProfileAssignment { PermissionName = "Device_Index", ProfileIDs = new List<int> { 3 }, Type = PermissionType.WebClient };
            var data = new AccessControlData(new List<PermissionProfileAssignment> { assignment },
                                             new Velvenor.ZenveVik.Management.Common.Permissions.ProfileSettings { StagingLimit = 5, StagingDoubleAcknowledge = true });
            var license = new Velvenor.ZenveVik.Management.Common.Licensing.LicenseInfo { LicenseEnd = new DateTime(2027, 1, 31), NumDevices = 25 };
            var asked = new List<object>();
            // The permission manager fake records the first argument of every call, which lets the
            // test check that Authenticate asks once, for web-client permissions.
            var permissions = new Fake<IPermissionManager>(call => { asked.Add(call.Args[0]); return data; }).Instance;
            var licenses = new Fake<ILicenseManager>(call => license).Instance;
            // The server fake answers the property getters by method name, get_PermissionManager
            // and get_LicenseManager, and returns null for any other call.
            var server = new Fake<IZenveVikServer>(call => call.MethodName == "get_PermissionManager" ? permissions : call.MethodName == "get_LicenseManager" ? (object)licenses : null).Instance;

            // The server is reached through a factory delegate, and the incoming identity holds
            // only a name claim, so every permission the checks below find must come from the
            // server's answer.
            var user = WebClientClaims.Authenticate(new ClaimsPrincipal(new ClaimsIdentity(new[] { new Claim(ClaimTypes.Name, @"ZV\claims16") }, "Test")), () => server);
            Thread.CurrentPrincipal = user;

            Assert.Equal(new object[] { PermissionType.WebClient }, asked);
            Assert.True(PermissionManager.CheckControllerAccess(user, "Device", typeof(DeviceController), "Index"));
            // The resource check passes for profile 3, the one profile the assignment names.
            Assert.True(PermissionManager.CheckResourceAccess(user, "Device_Index", new[] { 3 }));
            Assert.False(PermissionManager.CheckControllerAccess(user, "Device", typeof(DeviceController), "Delete"));
            // These helpers take no principal; they are read after the authenticated user has been
            // set as the thread's principal.
            Assert.Equal(25, LicenseInfoManager.GetLicenseInfo().NumDevices);
            Assert.Equal(new DateTime(2027, 1, 31), LicenseInfoManager.GetLicenseInfo().LicenseEnd);
            Assert.Equal(5, ProfileSettingsManager.GetProfileSettings().StagingLimit);
            Assert.True(ProfileSettingsManager.GetProfileSettings().StagingDoubleAcknowledge);
        }

        [Fact]
        public void RowActionsFollowTheProfilesThatGrantThePermission()
        {
            // DeviceType_Edit is granted through profiles 2 and 7, DeviceType_Index only through
            // profile 9.
            SignIn(Permission("DeviceType_Edit", "[2, 7]"), Permission("DeviceType_Index", "[9]"));

            var own = DeviceTypeInfo.ConvertFromServiceObject(new Velvenor.ZenveVik.Management.Common.DeviceTypes.DeviceTypeInfo { ID = 1, ProfileIDs = new List<int> { 7 } });
            var other = DeviceTypeInfo.ConvertFromServiceObject(new Velvenor.ZenveVik.Management.Common.DeviceTypes.DeviceTypeInfo { ID = 2, ProfileIDs = new List<int> { 3 } });

            // The row owned by profile 7 gets Edit because 7 is in Edit's profile list; the row
            // owned by profile 3 shares no profile with it and is refused. Details and Delete stay
            // Inaccessible on the profile-7 row as well.
            Assert.Equal(PageActionState.Accessible, own.EditActionState);
            Assert.Equal(PageActionState.Inaccessible, own.DetailsActionState);
            Assert.Equal(PageActionState.Inaccessible, own.DeleteActionState);
            Assert.Equal(PageActionState.Inaccessible, other.EditActionState);
        }
    }
}
