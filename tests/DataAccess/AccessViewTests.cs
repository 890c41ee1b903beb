/*
 * Builds one profile with a device group, a user group, a software collection group and a role,
 * plus three devices and two users chosen so that each misses a different condition. The tests
 * then read the database views through the entity context. xUnit creates a new instance for each
 * test, so each test gets its own database from TestDatabase.Create and disposes the context
 * afterwards. The tests only read: the views must answer from rows that the constructor saved in
 * one SaveChanges call.
 */
using System;
using System.Linq;
using Velvenor.ZenveVik.Management.DataAccess;
using Xunit;

namespace Velvenor.ZenveVik.Tests.DataAccess
{
    /// <summary>
    /// The v_* views on rows inserted through ZenveVikEntities: a profile reaches what meets all
    /// conditions of its groups (case-insensitive regular expressions).
    /// </summary>
    public class AccessViewTests : IDisposable
    {
        private readonly ZenveVikEntities context = new ZenveVikEntities(TestDatabase.Create());
        private readonly Profile profile;
        /// <summary>
        /// matching passes both device conditions, wrongName fails the name pattern and wrongModel
        /// fails the model pattern.
        /// </summary>
        private readonly Device matching, wrongName, wrongModel;

        public AccessViewTests()
        {
            var type = new DeviceType { Name = "Laptop", CreationTime = DateTime.Now };
            var model = new DeviceVariable { VariableName = "Model", DisplayName = "Model", ShowInGrid = true, DeviceType = type };
            // Model is an enumerated variable whose only listed value is "X1 Carbon"; wrongModel's
            // "T480" is assigned without being in that list.
            var models = new EnumDataType { Name = "Models", DeviceType = type };
            models.EnumValue.Add(new EnumValue { ValueName = "X1 Carbon" });
            model.EnumDeviceVariable = new EnumDeviceVariable { EnumDataType = models };
            matching = NewDevice("PC01", type, model, "X1 Carbon");
            wrongName = NewDevice("SRV01", type, model, "X1 Carbon");
            wrongModel = NewDevice("PC02", type, model, "T480");

            var deviceGroup = new DeviceGroup { Name = "Carbon PCs" };
            // By the expected results, "^pc" selects PC01 and PC02 but not SRV01, ignoring case,
            // and "carbon" on the variable named "model" selects PC01 and SRV01; only PC01 meets
            // both.
            deviceGroup.Condition.Add(new Condition { Type = 5, Pattern = "^pc" });
            deviceGroup.Condition.Add(new Condition { Type = 4, Name = "model", Pattern = "carbon" });
            var userGroup = new UserGroup { Name = "Sales" };
            userGroup.UserCondition.Add(new UserCondition { Attribute = "OUPath", Pattern = "ou=sales" });
            // anna meets both user conditions; ben's domain "CORP2" fails "^corp$" because the
            // pattern is anchored at both ends, though his OU path matches.
            userGroup.UserCondition.Add(new UserCondition { Attribute = "DomainName", Pattern = "^corp$" });
            var role = new Role { Name = "Operator" };
            var softwareGroup = new SoftwareCollectionGroup { Name = "Office" };
            // Both labels added below match "^office", but only collection type 1 is counted for
            // the profile, so the condition is tied to its CollectionType as well.
            softwareGroup.SoftwareCollectionCondition.Add(new SoftwareCollectionCondition { CollectionType = 1, Pattern = "^office" });
            role.Permission.Add(new Permission { Name = "ListDeviceInfos", Type = 1 });

            profile = new Profile { Name = "Helpdesk", ADGroupSID = "S-1-5-21-7", Role = role };
            profile.DeviceGroup.Add(deviceGroup);
            profile.UserGroup.Add(userGroup);
            profile.SoftwareCollectionGroup.Add(softwareGroup);
            context.SoftwareCollectionType.Add(new SoftwareCollectionType { CollectionType = 1, SoftwareLabel = "Office 2019" });
            context.SoftwareCollectionType.Add(new SoftwareCollectionType { CollectionType = 2, SoftwareLabel = "Office 2016" });
            context.Profile.Add(profile);
            context.User.Add(new User { ResourceID = 11, UserName = "anna", DomainName = "CORP", OUPath = "OU=Sales,DC=corp" });
            context.User.Add(new User { ResourceID = 12, UserName = "ben", DomainName = "CORP2", OUPath = "OU=Sales,DC=corp" });
            // One save writes the devices added by NewDevice together with the profile graph and
            // the users, and assigns the IDs the tests compare.
            context.SaveChanges();
        }

        /// <summary>
        /// Adds the device to the context without saving; the constructor's SaveChanges stores it
        /// with its single Model assignment.
        /// </summary>
        private Device NewDevice(string name, DeviceType type, DeviceVariable model, string modelValue)
        {
            var device = new Device { Name = name, CreationTime = DateTime.Now, DeviceType = type };
            device.DeviceVariableAssignment.Add(new DeviceVariableAssignment { DeviceVariable = model, Value = modelValue });
            context.Device.Add(device);
            return device;
        }

        public void Dispose()
        {
            context.Dispose();
        }

        [Fact]
        public void ProfileDeviceAccess_ReachesOnlyDeviceMeetingAllConditions()
        {
            var reached = context.v_ProfileDeviceAccess.Where(x => x.ProfileID == profile.ID).Select(x => x.DeviceID).ToList();

            Assert.Equal(new[] { matching.ID }, reached);
        }

        [Fact]
        public void ProfileUserAccess_ReachesOnlyUserMeetingAllConditions()
        {
            var reached = context.v_ProfileUserAccess.Where(x => x.ProfileID == profile.ID).Select(x => x.UserResourceID).ToList();

            Assert.Equal(new[] { 11 }, reached);
        }

        [Fact]
        public void ProfileViews_AnswerFromTheProfilesGroupsAndRole()
        {
            Assert.Equal(2, context.v_ProfileCondition.Count(x => x.ProfileID == profile.ID && x.DeviceGroupName == "Carbon PCs"));
            Assert.Equal("ListDeviceInfos", context.v_ProfilePermission.Single(x => x.ADGroupSID == "S-1-5-21-7").Name);
            // The profile reaches one device type, the one shared by all three devices.
            Assert.Equal(matching.DeviceTypeID, context.v_ProfileDeviceTypeAccess.Single(x => x.ProfileID == profile.ID).DeviceTypeID);
            Assert.Equal(1, context.v_ProfileSoftwareCollectionTypeAccess.Count(x => x.ProfileID == profile.ID));
        }

        [Fact]
        public void DeviceInfoAndEnumValue_AnswerFromTheDevicesAssignments()
        {
            var infos = context.v_DeviceInfo.OrderBy(x => x.ID).ToList();

            Assert.Equal(3, infos.Count);
            // Group names are joined with tabs; "All devices" appears for both devices checked,
            // "Carbon PCs" only for the matching one.
            Assert.Equal("All devices\tCarbon PCs", infos[0].DeviceGroups);
            Assert.Equal("All devices", infos[1].DeviceGroups);
            Assert.Equal("Laptop", infos[0].DeviceTypeName);
            // The first two tab-separated fields are skipped; the rest must read exactly as given.
            Assert.Equal(new[] { "Model", "Model", "X1 Carbon", "0", "1" }, infos[0].DeviceVariableAssignmentInfos.Split('\t').Skip(2));
            // There is one row because Model's list has one value; its two assignments come from
            // PC01 and SRV01, since T480 is not in the list.
            Assert.Equal(2, context.v_EnumValue.Single().NumAssignments);
        }
    }
}
