using System;
using System.IO;
using System.Runtime.Serialization;
using Velvenor.ZenveVik.Management.Common.Permissions;
using Velvenor.ZenveVik.Management.Common.SysModule;
using Xunit;

namespace Velvenor.ZenveVik.Tests.Common
{
    /// <summary>
    /// The data contract of device groups, and the command runner of device events.
    /// </summary>
    public class ContractAndCommandTests
    {
        [Fact]
        public void DeviceGroupConditionsKeepTheirKindOverTheDataContract()
        {
            var group = new DeviceGroup { Name = "Lab" };
            group.Conditions.Add(new DeviceVariableCondition { VariableName = "Model", Pattern = "carbon" });
            var serializer = new DataContractSerializer(typeof(DeviceGroup));
            var stream = new MemoryStream();

            serializer.WriteObject(stream, group);
            stream.Position = 0;
            var copy = (DeviceGroup)serializer.ReadObject(stream);

            // The condition has to come back as the derived type, not its base type, so the
            // serializer must know DeviceVariableCondition.
            var condition = Assert.IsType<DeviceVariableCondition>(Assert.Single(copy.Conditions));
            Assert.Equal(ConditionType.DeviceVariableCondition, condition.Type);
            Assert.Equal("Model", condition.VariableName);
        }

        [Fact]
        public void CommandReturnsItsExitCodeAndIsStoppedAtTheTimeout()
        {
            Assert.Equal(3, CommandProcess.Exec("exit 3", TimeSpan.FromSeconds(10)));
            // The 200 ms limit is far below the 5-second sleep, so Exec has to throw
            // TimeoutException rather than wait for the command.
            Assert.Throws<TimeoutException>(() => CommandProcess.Exec("sleep 5", TimeSpan.FromMilliseconds(200)));
        }
    }
}
