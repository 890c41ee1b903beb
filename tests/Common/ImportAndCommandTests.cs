using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using Velvenor.ZenveVik.Management.Common.DeviceImporting;
using Velvenor.ZenveVik.Management.Common.Permissions;
using Velvenor.ZenveVik.Management.Common.SysModule;
using Xunit;

namespace Velvenor.ZenveVik.Tests.Common
{
    /// <summary>
    /// Device import states and handles, the data contract of device groups, and the command
    /// runner of device events.
    /// </summary>
    public class ImportAndCommandTests
    {
        [Fact]
        public void ImportStatesTellWhichDevicesAreCreatedAndWhichAnImportMayTouch()
        {
            Assert.True(ImportDeviceState.New.HasFlag(ImportDeviceState.CreateDevice));
            Assert.True(ImportDeviceState.AvailableInSccm.HasFlag(ImportDeviceState.CreateDevice));
            Assert.False(ImportDeviceState.Equal.HasFlag(ImportDeviceState.CreateDevice));
            Assert.True(ImportDeviceState.Equal.HasFlag(ImportDeviceState.UpdateDevice));

            var allowed = ImportDeviceState.New | ImportDeviceState.Equal;
            Assert.True(allowed.HasFlag(ImportDeviceState.New));
            Assert.False(allowed.HasFlag(ImportDeviceState.AvailableInSccm));
        }

        [Fact]
        public void ImportHandleCompletesWhenItsLastDeviceIsDone()
        {
            var done = new ImportDeviceResult { ImportDeviceActionState = ImportDeviceActionState.Done, CompletedTime = new DateTime(2024, 5, 1, 10, 0, 0) };
            var running = new ImportDeviceResult { ImportDeviceActionState = ImportDeviceActionState.InProgress };
            var handle = new ImportDeviceHandle { StartTime = new DateTime(2024, 5, 1, 9, 0, 0), ImportDeviceResults = new List<ImportDeviceResult> { done, running } };

            Assert.Null(handle.CompletedTime);

            running.ImportDeviceActionState = ImportDeviceActionState.Done;
            running.CompletedTime = new DateTime(2024, 5, 1, 11, 0, 0);
            Assert.Equal(running.CompletedTime, handle.CompletedTime);
        }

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

            var condition = Assert.IsType<DeviceVariableCondition>(Assert.Single(copy.Conditions));
            Assert.Equal(ConditionType.DeviceVariableCondition, condition.Type);
            Assert.Equal("Model", condition.VariableName);
        }

        [Fact]
        public void CommandReturnsItsExitCodeAndIsStoppedAtTheTimeout()
        {
            Assert.Equal(3, CommandProcess.Exec("exit 3", TimeSpan.FromSeconds(10)));
            Assert.Throws<TimeoutException>(() => CommandProcess.Exec("sleep 5", TimeSpan.FromMilliseconds(200)));
        }
    }
}
