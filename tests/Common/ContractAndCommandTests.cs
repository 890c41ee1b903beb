/*
 * Checks that device groups and device types survive a DataContractSerializer round trip with
 * their derived condition and variable kinds intact, and that CommandProcess.Exec returns a
 * command's exit code and throws TimeoutException once a command outlasts its timeout.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using Velvenor.ZenveVik.Management.Common.DeviceTypes;
using Velvenor.ZenveVik.Management.Common.Permissions;
using Velvenor.ZenveVik.Management.Common.SysModule;
using Xunit;

namespace Velvenor.ZenveVik.Tests.Common
{
    /// <summary>
    /// The data contract of device groups and device types, and the command runner of device events.
    /// </summary>
    public class ContractAndCommandTests
    {
        private static T RoundTrip<T>(T value)
        {
            var serializer = new DataContractSerializer(typeof(T));
            // The stream is rewound before reading because WriteObject leaves its position at the
            // end, and ReadObject would find nothing to read.
            var stream = new MemoryStream();
            serializer.WriteObject(stream, value);
            stream.Position = 0;
            return (T)serializer.ReadObject(stream);
        }

        [Fact]
        public void DeviceGroupConditionsKeepTheirKindOverTheDataContract()
        {
            var group = new DeviceGroup { Name = "Lab" };
            group.Conditions.Add(new DeviceVariableCondition { VariableName = "Model", Pattern = "carbon" });
            var copy = RoundTrip(group);

            // IsType needs the exact derived type, so a condition that came back as its base type
            // would fail here even with its fields intact.
            var condition = Assert.IsType<DeviceVariableCondition>(Assert.Single(copy.Conditions));
            Assert.Equal(ConditionType.DeviceVariableCondition, condition.Type);
            Assert.Equal("Model", condition.VariableName);
        }

        [Fact]
        public void DeviceTypeVariablesKeepTheirKindOverTheDataContract()
        {
            var deviceType = new DeviceType { Name = "Laptop" };
            deviceType.DeviceVariables.Add(new StringDeviceVariable { VariableName = "Model", VariableDisplayName = "Model", DefaultValue = "carbon" });
            deviceType.DeviceVariables.Add(new BoolDeviceVariable { VariableName = "Docked", VariableDisplayName = "Docked" });
            var copy = RoundTrip(deviceType);

            // The order is checked as well as the kinds: String then Bool, the order in which they
            // were added.
            Assert.Equal(new[] { DeviceVariableDataType.String, DeviceVariableDataType.Bool }, copy.DeviceVariables.Select(x => x.DataType).ToArray());
            Assert.Equal("carbon", Assert.IsType<StringDeviceVariable>(copy.DeviceVariables[0]).DefaultValue);
        }

        [Fact]
        public void CommandReturnsItsExitCodeAndIsStoppedAtTheTimeout()
        {
            Assert.Equal(3, CommandProcess.Exec("exit 3", TimeSpan.FromSeconds(10)));
            // A command sleeping 5 seconds against a 200 ms limit must end in TimeoutException
            // rather than in an exit code.
            Assert.Throws<TimeoutException>(() => CommandProcess.Exec("sleep 5", TimeSpan.FromMilliseconds(200)));
        }
    }
}
