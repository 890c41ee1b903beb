/*
 * Exercises devices, device types, device actions, staging and profile permissions through the
 * components a running CoreServer hands out by name via Daemon, and checks the results in the
 * product database at the server's connection string. The static helpers build a notebook device
 * type, add devices, read and set variable values, and create a caller limited to one device
 * group. Other helpers poll the database or the configuration manager site until background
 * workers have caught up. Each test owns its CoreServer in a using block, and tests in the same
 * xUnit collection do not run in parallel.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Threading;
using Microsoft.ConfigurationManagement.ManagementProvider;
using Microsoft.ConfigurationManagement.ManagementProvider.WqlQueryEngine;
using Velvenor.ZenveVik.Management.Common;
using Velvenor.ZenveVik.Management.Common.DeviceActions;
using Velvenor.ZenveVik.Management.Common.DeviceTypes;
using Velvenor.ZenveVik.Management.Common.Devices;
using Velvenor.ZenveVik.Management.Common.Permissions;
using Velvenor.ZenveVik.Management.Core;
using ZenveVikEntities = Velvenor.ZenveVik.Management.DataAccess.ZenveVikEntities;
using Xunit;
using Device = Velvenor.ZenveVik.Management.Common.Devices.Device;
using DeviceGroup = Velvenor.ZenveVik.Management.Common.Permissions.DeviceGroup;
using DeviceType = Velvenor.ZenveVik.Management.Common.DeviceTypes.DeviceType;
using EnumValue = Velvenor.ZenveVik.Management.Common.DeviceTypes.EnumValue;
using Profile = Velvenor.ZenveVik.Management.Common.Permissions.Profile;
using Role = Velvenor.ZenveVik.Management.Common.Permissions.Role;

namespace Velvenor.ZenveVik.Tests.Core
{
    /// <summary>
    /// Devices, device types and the permission checks, through the DB manager and permission
    /// manager the running Daemon built for the trial edition.
    /// </summary>
    [Collection("Core")]
    public class DeviceTests
    {
        /// <summary>
        /// A device type with a required string, a bool and an enum variable.
        /// </summary>
        internal static int AddNotebookType(IDBManager db)
        {
            // The name pattern admits only capitals, digits and dashes.
            // DeviceRulesRefuseBadDevices relies on this to refuse "nb_lower".
            var deviceType = db.CreateDeviceTypeTemplate();
            deviceType.Name = "Notebook";
            // The staging test creates a collection with this same ID in the configuration
            // manager, so the staged device has a collection to join.
            deviceType.CollectionID = "ZV100001";
            deviceType.DeviceNameValidationPattern = "^[A-Z0-9-]+$";
            // One Gold instance serves both as the first enum value and as the default, so the
            // default is a member of the list.
            var gold = new EnumValue { ValueName = "Gold", ValueDisplayName = "Gold", SortOrder = 1 };
            // Location is required and defaults to "HQ". A device copied without inventory falls
            // back to this default, and an empty Location makes a device invalid.
            deviceType.DeviceVariables.Add(new StringDeviceVariable { VariableName = "Location", VariableDisplayName = "Location", DefaultValue = "HQ", Required = true, SortOrder = 1 });
            deviceType.DeviceVariables.Add(new BoolDeviceVariable { VariableName = "Encrypted", VariableDisplayName = "Encrypted", DefaultValue = true, SortOrder = 2 });
            deviceType.DeviceVariables.Add(new EnumDeviceVariable
            {
                VariableName = "Tier",
                VariableDisplayName = "Tier",
                SortOrder = 3,
                EnumDataType = new EnumDataType { Name = "Tiers", EnumValues = new List<EnumValue> { gold, new EnumValue { ValueName = "Silver", ValueDisplayName = "Silver", SortOrder = 2 } } },
                DefaultValue = gold
            });
            return db.AddDeviceType(deviceType);
        }

        /// <summary>
        /// A null location leaves the type's default "HQ" in place. An empty string is written and
        /// so reaches the required-field check.
        /// </summary>
        internal static int AddDevice(IDBManager db, int deviceTypeID, string name, string macAddress, string location)
        {
            var device = db.CreateDeviceTemplate(deviceTypeID);
            device.Name = name;
            device.MacAddress = macAddress;
            if (location != null)
            {
                Value(device, "Location", location);
            }
            return db.AddDevice(device, false, null);
        }

        internal static string Value(Device device, string variableName, string value = null)
        {
            // Single throws when the device has no assignment for the variable, or more than one.
            var assignment = device.DeviceVariableAssignments.Single(x => x.DeviceVariable.VariableName == variableName);
            // Null means read only; any other value, even an empty one, overwrites the assignment
            // before it is returned.
            if (value != null)
            {
                assignment.Value = value;
            }
            return assignment.Value;
        }

        /// <summary>
        /// A profile reaching the devices whose name matches the pattern, and a caller holding it.
        /// </summary>
        internal static System.Security.Principal.WindowsIdentity CallerForDevices(CoreServer core, string namePattern, out int profileID)
        {
            var permissionManager = core.Daemon<IPermissionManagerInternal>("permissionManager");
            // The group's only condition is a device-name pattern. The permission test shows that
            // "^lab-" admits "LAB-01", so the match ignores case.
            var deviceGroupID = permissionManager.AddDeviceGroup(new DeviceGroup
            {
                Name = "Group " + namePattern,
                Conditions = new List<AbstractCondition> { new DeviceNameCondition { Pattern = namePattern } }
            });
            // The role carries no permissions. The operations the caller may use come from the
            // method names passed to Caller below.
            var roleID = permissionManager.AddRole(new Role { Name = "Role " + namePattern, Permissions = new List<Permission>() });
            // The group SID ends in the absolute hash of the pattern, giving each pattern its own
            // SID.
            profileID = permissionManager.AddProfile(new Profile
            {
                Name = "Profile " + namePattern,
                ADGroupSID = "S-1-5-21-" + Math.Abs(namePattern.GetHashCode()),
                Role = new RoleInfo { ID = roleID },
                DeviceGroups = new List<DeviceGroupInfo> { new DeviceGroupInfo { ID = deviceGroupID } },
                UserGroups = new List<UserGroupInfo>(),
                SoftwareCollectionGroups = new List<SoftwareCollectionGroupInfo>()
            });
            // The last permission test shows that a caller on the same profile but without these
            // names lists no devices.
            return CoreServer.Caller(new[] { profileID }, "ListDeviceInfos", "ListDeviceTypeInfos", "GetDevice", "ListUsers", "ListUserInfos");
        }

        /// <summary>
        /// Waits until the worker threads have finished every queued job.
        /// </summary>
        internal static void WaitForJobs(string connectionString)
        {
            // Polls at most 200 times, 100 ms apart, which is about 20 s, opening a new context
            // for each read.
            for (var i = 0; i < 200; i++)
            {
                using (var context = new ZenveVikEntities(connectionString))
                {
                    if (!context.Job.Any())
                    {
                        return;
                    }
                }
                Thread.Sleep(100);
            }
            // Throws rather than returning, so no test goes on while jobs are still queued.
            throw new TimeoutException("jobs not processed");
        }

        /// <summary>
        /// Reads from the product database until the wanted value comes (at most about 10 s) and gives
        /// the last value read.
        /// </summary>
        internal static T ReadUntil<T>(string connectionString, Func<ZenveVikEntities, T> read, T wanted)
        {
            // The loop returns on the 101st read (i == 100), after 100 sleeps of 100 ms, whatever
            // the value is. Callers assert on the result, so a timeout shows as a value mismatch
            // rather than an exception.
            for (var i = 0; ; i++)
            {
                using (var context = new ZenveVikEntities(connectionString))
                {
                    var value = read(context);
                    // The static Equals handles null and boxed values, so ints and enums compare
                    // by value.
                    if (Equals(value, wanted) || i == 100)
                    {
                        return value;
                    }
                }
                Thread.Sleep(100);
            }
        }

        /// <summary>
        /// The machine variables of the device of that name in the configuration manager stand-in,
        /// null when there is no such device.
        /// </summary>
        internal static Dictionary<string, string> SiteVariables(string deviceName)
        {
            // Connects to the host named by the CMWmiHostName app setting.
            var connection = new WqlConnectionManager(new SmsNamedValuesDictionary());
            connection.Connect(ConfigurationManager.AppSettings["CMWmiHostName"]);
            // The device name is put straight into the WQL text. SingleOrDefault gives null when
            // nothing matches and throws if two systems share the name.
            var device = connection.QueryProcessor.ExecuteQuery(string.Format("SELECT * FROM SMS_R_System WHERE NetbiosName = '{0}'", deviceName)).SingleOrDefault();
            // The system's ResourceID selects its SMS_MachineSettings instance, whose
            // MachineVariables array becomes a name-to-value dictionary. A repeated name would
            // make ToDictionary throw.
            return device == null ? null : connection.GetInstance(string.Format("SMS_MachineSettings.ResourceID='{0}'", device["ResourceID"].IntegerValue))
                .GetArrayItems("MachineVariables").ToDictionary(x => x["Name"].StringValue, x => x["Value"].StringValue);
        }

        /// <summary>
        /// Checks that variables come back in sort order and that the enum values and the Gold
        /// default survive storage. A type change must reach an existing device, and deleting the
        /// type is refused while a device still uses it.
        /// </summary>
        [Fact]
        public void DeviceTypeWithVariablesIsAddedUpdatedAndDeleted()
        {
            using (var core = new CoreServer())
            {
                var db = core.Daemon<IDBManager>("dbManager");
                var typeID = AddNotebookType(db);

                var stored = db.GetDeviceType(typeID);
                Assert.Equal(new[] { "Location", "Encrypted", "Tier" }, stored.DeviceVariables.Select(x => x.VariableName));
                var tier = (EnumDeviceVariable)stored.DeviceVariables.Single(x => x.VariableName == "Tier");
                Assert.Equal(new[] { "Gold", "Silver" }, tier.EnumDataType.EnumValues.Select(x => x.ValueName));
                Assert.Equal("Gold", tier.DefaultValue.ValueName);

                // The device gives the type change and the refused delete something to act on.
                var deviceID = AddDevice(db, typeID, "NB-001", "00:11:22:33:44:01", null);

                // Encrypted goes, Owner comes: the stored device follows.
                stored.DeviceVariables.RemoveAll(x => x.VariableName == "Encrypted");
                stored.DeviceVariables.Add(new StringDeviceVariable { VariableName = "Owner", VariableDisplayName = "Owner", DefaultValue = "IT", SortOrder = 4 });
                // The first update reports a change; the type read back and saved unchanged
                // reports none.
                Assert.True(db.UpdateDeviceType(stored, "tester"));
                Assert.False(db.UpdateDeviceType(db.GetDeviceType(typeID), "tester"));

                var device = db.GetDevice(deviceID, null);
                // The existing device loses Encrypted and gains Owner with its default "IT", in
                // the new variable order.
                Assert.Equal(new[] { "Location", "Tier", "Owner" }, device.DeviceVariableAssignments.Select(x => x.DeviceVariable.VariableName));
                Assert.Equal("IT", Value(device, "Owner"));

                // Deleting the type fails while NB-001 exists. Once the device is gone the type
                // can be deleted, and later reads report DEVICE_TYPE_NOT_FOUND.
                Assert.Equal("EXISTING_DEVICES_WITH_DEVICE_TYPE", Assert.Throws<EcmServerException>(() => db.DeleteDeviceType(typeID)).ErrorCode);
                db.DeleteDevice(deviceID, true, "tester");
                Assert.True(db.DeleteDeviceType(typeID));
                Assert.Equal("DEVICE_TYPE_NOT_FOUND", Assert.Throws<EcmServerException>(() => db.GetDeviceType(typeID)).ErrorCode);
            }
        }

        /// <summary>
        /// Takes one device through its whole life. The effects of the queued jobs are then checked
        /// in the job archive, the device state and the site.
        /// </summary>
        [Fact]
        public void DeviceIsAddedReadUpdatedCopiedAndDeleted()
        {
            using (var core = new CoreServer())
            {
                var db = core.Daemon<IDBManager>("dbManager");
                var typeID = AddNotebookType(db);

                var deviceID = AddDevice(db, typeID, "NB-101", "00:11:22:33:45:01", "Lab");
                var device = db.GetDevice(deviceID, null);
                Assert.Equal("NB-101", device.Name);
                Assert.Equal("Lab", Value(device, "Location"));
                // Values read back as strings: the bool default is "True" and the enum default is
                // its ValueName.
                Assert.Equal("True", Value(device, "Encrypted"));
                Assert.Equal("Gold", Value(device, "Tier"));

                Value(device, "Location", "Office");
                // Reports true for the changed device and false when the stored device is saved
                // again unchanged.
                Assert.True(db.UpdateDevice(device, null));
                Assert.False(db.UpdateDevice(db.GetDevice(deviceID, null), null));
                Assert.Equal("Office", Value(db.GetDevice(deviceID, null), "Location"));

                // The clone is renamed and reused for both copies, with a new name and MAC each
                // time because both must be unique.
                var copy = (Device)device.Clone();
                copy.Name = "NB-102";
                copy.MacAddress = "00:11:22:33:45:02";
                // With CopyInventory the copy takes the source's values ("Office"). With option 0
                // the next copy gets the type defaults ("HQ").
                var withInventoryID = db.CopyDevice(deviceID, copy, CopyOption.CopyInventory, "tester");
                Assert.Equal("Office", Value(db.GetDevice(withInventoryID, null), "Location"));
                copy.Name = "NB-103";
                copy.MacAddress = "00:11:22:33:45:03";
                var withoutInventoryID = db.CopyDevice(deviceID, copy, 0, "tester");
                Assert.Equal("HQ", Value(db.GetDevice(withoutInventoryID, null), "Location"));
                // The original plus two copies.
                Assert.Equal(3, db.GetDeviceCount());

                Assert.True(db.DeleteDevice(withInventoryID, true, "tester"));
                Assert.Equal("DEVICE_NOT_FOUND", Assert.Throws<EcmServerException>(() => db.GetDevice(withInventoryID, null)).ErrorCode);

                // The worker threads carry the changes to the configuration manager stand-in (one
                // site for the whole test run, so these names are used by no other test), and
                // every finished job closes its request on the device.
                WaitForJobs(core.ConnectionString);
                using (var context = new ZenveVikEntities(core.ConnectionString))
                {
                    // NB-101 has archived its add job and then its update job, in ID order.
                    Assert.Equal(new[] { "Device added successfully", "Device updated successfully" }, context.JobArchive.Where(x => x.ScopeID == "NB-101").OrderBy(x => x.ID).Select(x => x.Message).ToList());
                    // Only NB-102's delete job is checked, picked out by job type from its other
                    // archived jobs.
                    Assert.Equal("Device deleted successfully", context.JobArchive.Single(x => x.ScopeID == "NB-102" && x.JobType == (int)Management.Common.Jobs.JobType.DeleteDevice).Message);
                }
                // The request is closed by a completion handler that runs after the job leaves the queue.
                Assert.Equal(0, ReadUntil(core.ConnectionString, context => context.DeviceState.Single(x => x.ID == deviceID).NumOpenUpdateRequests, 0));
                // The site holds NB-101 with the updated Location, and NB-102 is gone from it.
                Assert.Equal("Office", SiteVariables("NB-101")["Location"]);
                Assert.Null(SiteVariables("NB-102"));
            }
        }

        /// <summary>
        /// The four refusals cover a duplicate name, a duplicate MAC, a name outside the type's
        /// pattern and an empty required Location. The count of 1 shows none of them was stored.
        /// </summary>
        [Fact]
        public void DeviceRulesRefuseBadDevices()
        {
            using (var core = new CoreServer())
            {
                var db = core.Daemon<IDBManager>("dbManager");
                var typeID = AddNotebookType(db);
                AddDevice(db, typeID, "NB-001", "00:11:22:33:44:01", null);

                Assert.Equal("DEVICE_NAME_ALREADY_EXISTS", Assert.Throws<EcmServerException>(() => AddDevice(db, typeID, "NB-001", "00:11:22:33:44:09", null)).ErrorCode);
                Assert.Equal("DEVICE_MACADDRESS_ALREADY_EXISTS", Assert.Throws<EcmServerException>(() => AddDevice(db, typeID, "NB-009", "00:11:22:33:44:01", null)).ErrorCode);
                Assert.Equal("DEVICE_NOT_VALID", Assert.Throws<EcmServerException>(() => AddDevice(db, typeID, "nb_lower", "00:11:22:33:44:08", null)).ErrorCode);
                Assert.Equal("DEVICE_NOT_VALID", Assert.Throws<EcmServerException>(() => AddDevice(db, typeID, "NB-007", "00:11:22:33:44:07", "")).ErrorCode);
                Assert.Equal(1, db.GetDeviceCount());
            }
        }

        [Fact]
        public void ServerDeviceActionRunsOnTheServerAndClientActionDoesNot()
        {
            using (var core = new CoreServer())
            {
                var db = core.Daemon<IDBManager>("dbManager");
                var deviceActionManager = core.Daemon<IDeviceActionManagerInternal>("deviceActionManager");
                var typeID = AddNotebookType(db);
                var deviceID = AddDevice(db, typeID, "NB-201", "00:11:22:33:46:01", null);
                var otherID = AddDevice(db, typeID, "NB-202", "00:11:22:33:46:02", null);
                int actionID, serverActionID;
                using (var context = new ZenveVikEntities(core.ConnectionString))
                {
                    // Both actions are added through one context and saved together, and their IDs
                    // are read by name only after SaveChanges.
                    deviceActionManager.Add(context, new DeviceAction { Name = "Remote", Command = "mstsc /v:%DeviceName%", Context = DeviceActionContext.Client, Type = DeviceActionType.Default, DeviceTypeID = typeID });
                    deviceActionManager.Add(context, new DeviceAction { Name = "Echo", Command = "echo pinging %DeviceName%", Context = DeviceActionContext.Server, Type = DeviceActionType.Default, DeviceTypeID = typeID });
                    context.SaveChanges();
                    actionID = context.DeviceAction.Single(x => x.Name == "Remote").ID;
                    serverActionID = context.DeviceAction.Single(x => x.Name == "Echo").ID;
                }

                // The web console runs client actions on the caller's machine; the server runs
                // only server actions, through cmd.exe, and keeps their output.
                Assert.Equal("INVALID_DEVICE_ACTION_CONTEXT", Assert.Throws<EcmServerException>(() => deviceActionManager.ExecDeviceAction(actionID, deviceID, "tester")).ErrorCode);
                // The same server action runs for two devices; each call returns a result whose ID
                // is used to poll it.
                var result = deviceActionManager.ExecDeviceAction(serverActionID, deviceID, "tester");
                var other = deviceActionManager.ExecDeviceAction(serverActionID, otherID, "tester");
                // Polls at most 100 times, 100 ms apart, while either run is still Running.
                for (var i = 0; i < 100 && (result.State == DeviceActionState.Running || other.State == DeviceActionState.Running); i++)
                {
                    Thread.Sleep(100);
                    result = deviceActionManager.GetDeviceActionResult(result.ID);
                    other = deviceActionManager.GetDeviceActionResult(other.ID);
                }
                Assert.Equal(DeviceActionState.Success, result.State);
                // %DeviceName% has been replaced by the device's name; only entries of type Output
                // are compared.
                Assert.Equal(new[] { "pinging NB-201" }, result.OutputItems.Where(x => x.Type == OutputType.Output).Select(x => x.Data));

                // Deleting a device takes only its own results with it.
                Assert.True(db.DeleteDevice(deviceID, true, "tester"));
                // The other device's result, read after NB-201 is deleted, still holds its output.
                Assert.Equal(new[] { "pinging NB-202" }, deviceActionManager.GetDeviceActionResult(other.ID).OutputItems.Where(x => x.Type == OutputType.Output).Select(x => x.Data));
            }
        }

        [Fact]
        public void StagedDeviceIsFoundInItsCollectionAndWaitsForStaging()
        {
            using (var core = new CoreServer())
            {
                var db = core.Daemon<IDBManager>("dbManager");
                var stagingManager = core.Daemon<IStagingManagerInternal>("stagingManager");
                var deviceID = AddDevice(db, AddNotebookType(db), "ST-001", "00:11:22:33:47:01", null);

                // The device type's staging collection, made in the configuration manager stand-in.
                var connection = new WqlConnectionManager(new SmsNamedValuesDictionary());
                connection.Connect(ConfigurationManager.AppSettings["CMWmiHostName"]);
                // The collection ID equals the notebook type's CollectionID, which ties the type
                // to this collection.
                var collection = connection.CreateInstance("SMS_Collection");
                collection["CollectionID"].StringValue = "ZV100001";
                collection["Name"].StringValue = "Staging Notebook";
                collection["CollectionType"].IntegerValue = 2;
                collection.Put();
                // All queued jobs, including the add job for ST-001, are finished before staging
                // starts.
                WaitForJobs(core.ConnectionString);

                stagingManager.StageDevices(new[] { deviceID }, false, false, "tester");
                // Reads the device's staging row and casts its stored number to StagingState.
                Func<ZenveVikEntities, StagingState> state = context => (StagingState)context.StagingState.Single(x => x.ID == deviceID).State;
                // This is the state reached after staging, before the device has been found in the
                // collection.
                Assert.Equal(StagingState.WaitingForCollectionMembership, ReadUntil(core.ConnectionString, state, StagingState.WaitingForCollectionMembership));

                // Switched on again, the staging thread checks the membership at once.
                stagingManager.Enabled = false;
                stagingManager.Enabled = true;
                // The immediate membership check moves the device on to WaitingForStaging.
                Assert.Equal(StagingState.WaitingForStaging, ReadUntil(core.ConnectionString, state, StagingState.WaitingForStaging));
            }
        }

        [Fact]
        public void PrimaryUserGivenByTheJobIsImported()
        {
            using (var core = new CoreServer())
            {
                var db = core.Daemon<IDBManager>("dbManager");
                var device = db.CreateDeviceTemplate(AddNotebookType(db));
                device.Name = "PU-001";
                device.MacAddress = "00:11:22:33:48:01";
                // The primary user is given by its unique name only.
                device.PrimaryUsers.Add(new Management.Common.Users.UserInfo { UniqueUserName = @"ZV\pu001" });
                var deviceID = db.AddDevice(device, false, null);
                // The add job carrying the primary user is done before the importer restarts.
                WaitForJobs(core.ConnectionString);

                // The importer reads the user list as it starts.
                var userImporter = core.Daemon<UserImporter>("userImporter");
                userImporter.Stop();
                userImporter.Start();
                // FirstOrDefault yields 0 until the relation row exists, so polling continues
                // until the device's ID appears.
                Assert.Equal(deviceID, ReadUntil(core.ConnectionString, context => context.UserDeviceRelation.Where(x => x.User.UniqueUserName == @"ZV\pu001").Select(x => x.DeviceID).FirstOrDefault(), deviceID));
            }
        }

        [Fact]
        public void DeviceGroupProfileLimitsWhatTheCallerSees()
        {
            using (var core = new CoreServer())
            {
                var db = core.Daemon<IDBManager>("dbManager");
                var permissionManager = core.Daemon<IPermissionManagerInternal>("permissionManager");
                var typeID = AddNotebookType(db);
                var labID = AddDevice(db, typeID, "LAB-01", "00:11:22:33:44:01", null);
                var officeID = AddDevice(db, typeID, "OFFICE-01", "00:11:22:33:44:02", null);

                int profileID;
                // The profile reaches only devices whose names match "^lab-".
                var caller = CallerForDevices(core, "^lab-", out profileID);

                Assert.Equal(new[] { "LAB-01" }, db.ListDeviceInfos(caller, null).Items.Select(x => x.Name));
                Assert.Equal(labID, db.GetDevice(labID, caller).ID);
                // Reading a device outside the profile's group is refused with ACCESS_DENIED
                // rather than returning null.
                Assert.Equal("ACCESS_DENIED", Assert.Throws<EcmServerException>(() => db.GetDevice(officeID, caller)).ErrorCode);
                Assert.True(permissionManager.CheckDeviceContext(labID, new[] { profileID }));
                // The context check holds for the lab device alone, but fails as soon as one
                // listed device lies outside the profile.
                Assert.False(permissionManager.CheckDeviceContext(new[] { labID, officeID }, new[] { profileID }));

                // A device would be created only inside the caller's groups.
                var conditions = permissionManager.ListProfileConditionValues(new[] { profileID });
                // The profile has one device group, so each device yields a single compliance
                // value: fulfilled for the lab device and not for the office one.
                Assert.True(db.ListDeviceGroupComplianceValues(db.GetDevice(labID, null), conditions).Single().Fulfilled);
                Assert.False(db.ListDeviceGroupComplianceValues(db.GetDevice(officeID, null), conditions).Single().Fulfilled);

                // A caller without the permission sees nothing.
                Assert.Empty(db.ListDeviceInfos(CoreServer.Caller(new[] { profileID }), null).Items);
            }
        }
    }
}
