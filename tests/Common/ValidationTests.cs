/*
 * Checks that Validate on DeviceGroup and Device reports each broken rule as a result that names
 * the offending member or value, and reports nothing once the values obey the rules.
 */
using System.Collections.Generic;
using System.Linq;
using Velvenor.ZenveVik.Management.Common;
using Velvenor.ZenveVik.Management.Common.DeviceTypes;
using Velvenor.ZenveVik.Management.Common.Devices;
using Velvenor.ZenveVik.Management.Common.Permissions;
using Xunit;

namespace Velvenor.ZenveVik.Tests.Common
{
    /// <summary>
    /// The rules the data classes hold for the server before anything is stored.
    /// </summary>
    public class ValidationTests
    {
        [Fact]
        public void GroupWithoutNameOrWithABrokenConditionPatternIsRefused()
        {
            var group = new DeviceGroup { Name = "" };
            group.Conditions.Add(new DeviceNameCondition { Pattern = "pc[" });
            group.Conditions.Add(new DeviceVariableCondition { VariableName = "Model", Pattern = "carbon" });

            // While the name is empty, the name is the only result: the unclosed bracket in "pc["
            // is not reported yet, and the valid "carbon" pattern is never reported.
            Assert.Equal("Name", group.Validate().Single().MemberNames.Single());

            group.Name = "Lab PCs";
            Assert.Contains("'pc['", group.Validate().Single().ErrorMessage);
        }

        [Fact]
        public void DeviceMustMatchItsTypesNamePatternAndVariableRules()
        {
            var variable = new StringDeviceVariable { VariableName = "Room", VariableDisplayName = "Room", ValidationPattern = "^R[0-9]+$" };
            var device = new Device { Name = "SRV01", DeviceNameValidationPattern = "^PC" };
            device.DeviceVariableAssignments.Add(new DeviceVariableAssignment(0, variable, "Lobby"));

            // SRV01 fails the ^PC name pattern and Lobby fails ^R[0-9]+$, one message each; PC01
            // and R12 below pass both.
            var results = device.Validate().Select(r => r.ErrorMessage).ToList();

            Assert.Equal(2, results.Count);
            Assert.Contains(results, m => m.Contains("SRV01"));
            Assert.Contains(results, m => m.Contains("Lobby"));

            device.Name = "PC01";
            device.DeviceVariableAssignments.Single().Value = "R12";
            Assert.Empty(device.Validate());
        }
    }
}
