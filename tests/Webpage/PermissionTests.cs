using System;
using System.Collections.Generic;
using System.Security.Claims;
using System.Threading;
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
        internal static ClaimsPrincipal SignIn(params Claim[] permissions)
        {
            var principal = new ClaimsPrincipal(new ClaimsIdentity(permissions, "Test"));
            Thread.CurrentPrincipal = principal;
            return principal;
        }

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
            var nobody = SignIn(Permission("Device_Index"));

            Assert.True(PermissionManager.CheckControllerAccess(user, "Home", typeof(HomeController), "changeculture"));
            Assert.False(PermissionManager.CheckControllerAccess(nobody, "Home", typeof(HomeController), "Index"));
            // An action the controller does not map is refused even to a holder of its permissions.
            Assert.False(PermissionManager.CheckControllerAccess(user, "Home", typeof(HomeController), "Delete"));
        }

        [Fact]
        public void RowActionsFollowTheProfilesThatGrantThePermission()
        {
            SignIn(Permission("DeviceType_Edit", "[2, 7]"), Permission("DeviceType_Index", "[9]"));

            var own = DeviceTypeInfo.ConvertFromServiceObject(new Velvenor.ZenveVik.Management.Common.DeviceTypes.DeviceTypeInfo { ID = 1, ProfileIDs = new List<int> { 7 } });
            var other = DeviceTypeInfo.ConvertFromServiceObject(new Velvenor.ZenveVik.Management.Common.DeviceTypes.DeviceTypeInfo { ID = 2, ProfileIDs = new List<int> { 3 } });

            Assert.Equal(PageActionState.Accessible, own.EditActionState);
            Assert.Equal(PageActionState.Inaccessible, own.DetailsActionState);
            Assert.Equal(PageActionState.Inaccessible, own.DeleteActionState);
            Assert.Equal(PageActionState.Inaccessible, other.EditActionState);
        }
    }
}
