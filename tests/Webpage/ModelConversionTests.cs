/*
 * Builds server objects by hand, converts them to the web console's models and back, and checks
 * which fields survive each direction. Each test first signs a principal in through
 * PermissionTests.SignIn, because the action states asserted after conversion follow the claims of
 * that principal, so the outcome depends on which permissions the test grants.
 */
using System.Collections.Generic;
using Velvenor.ZenveVik.Management.Webpage.Models;
using Xunit;
using Service = Velvenor.ZenveVik.Management.Common;

namespace Velvenor.ZenveVik.Tests.Webpage
{
    /// <summary>
    /// Web models converted from and back to the server's objects.
    /// </summary>
    public class ModelConversionTests
    {
        [Fact]
        public void UserKeepsItsStatesByMeaningAndItsIdentity()
        {
            // Grants only User_InstallSoftware with the default profile list, so the install
            // action below comes out Enabled and the uninstall action Disabled.
            PermissionTests.SignIn(PermissionTests.Permission("User_InstallSoftware"));
            var serviceUser = new Service.Users.User
            {
                ResourceID = 12,
                UniqueUserName = @"LAB\anna",
                PrimaryDeviceNames = new List<string> { "PC01" },
                SummaryState = new Service.Users.UserSummaryState
                {
                    // Numbered 1 on the server but 5 on the web console.
                    StagingSummaryState = Service.Users.SummaryState.NoDeviceAllocated,
                    SoftwareSummaryState = Service.Software.SoftwareSummaryState.Error,
                    WindowsUpdateComplianceStateCompany = Service.WindowsUpdates.WindowsUpdateComplianceState.NonCompliant
                }
            };

            // The three states are then compared by name on the web console's enums, so a
            // conversion by raw number would fail the staging assertion.
            var user = User.ConvertFromServiceObject(serviceUser);

            Assert.Equal(SummaryState.NoDeviceAllocated, user.StagingSummaryState);
            Assert.Equal(SoftwareState.Error, user.SoftwareSummaryState);
            Assert.Equal(ComplianceState.NonCompliant, user.WindowsUpdateSummaryState);
            Assert.Equal(PageActionState.Enabled, user.InstallSoftwareActionState);
            Assert.Equal(PageActionState.Disabled, user.UninstallSoftwareActionState);
            // Only the identity and the device names are checked on the way back; the states are
            // not asserted in that direction.
            var back = user.ToServiceObject();
            Assert.Equal(12, back.ResourceID);
            Assert.Equal(new[] { "PC01" }, back.PrimaryDeviceNames);
        }

        [Fact]
        public void ProfileLimitsOfZeroOrLessMeanNoLimitBothWays()
        {
            // Signs in with no permissions at all, so the assertions below rest on the limit
            // values alone.
            PermissionTests.SignIn();
            var serviceProfile = new Service.Permissions.Profile
            {
                ID = 4,
                Name = "Lab",
                ADGroupSID = "S-1-5-32-544",
                StagingLimit = 0,
                StagingLimitWarning = -3,
                SWAssignmentDeviceLimit = 25,
                Role = new Service.Permissions.RoleInfo { ID = 1, Name = "Administrator" },
                DeviceGroups = new List<Service.Permissions.DeviceGroupInfo>(),
                UserGroups = new List<Service.Permissions.UserGroupInfo>(),
                SoftwareCollectionGroups = new List<Service.Permissions.SoftwareCollectionGroupInfo>()
            };

            // A staging limit of 0 and a warning of -3 both become null, meaning no limit, while
            // the positive 25 is kept as it is.
            var profile = Profile.ConvertFromServiceObject(serviceProfile);

            Assert.Null(profile.StagingLimit);
            Assert.Null(profile.StagingLimitWarning);
            Assert.Equal(25, profile.SWAssignmentDeviceLimit);
            Assert.Equal("S-1-5-32-544", profile.ActiveDirectoryGroup.Sid);
            // Converting back turns the null warning into 0, not the original -3, so the round
            // trip keeps the meaning of no limit but not the exact number.
            var back = profile.ConvertToServiceObject();
            Assert.Equal(0, back.StagingLimitWarning);
            Assert.Equal(25, back.SWAssignmentDeviceLimit);
            Assert.Equal("S-1-5-32-544", back.ADGroupSID);
        }
    }
}
