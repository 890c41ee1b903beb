/*
 * Compares a stored DeviceInfo with its SccmDevice and returns one DeviceStateMessage per
 * discrepancy. An SMBIOS GUID mismatch is reported first, then a missing or differing value for
 * each assigned device variable. An empty list means nothing differed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Velvenor.ZenveVik.Management.Common.Devices;
using Velvenor.ZenveVik.Management.Sccm;

namespace Velvenor.ZenveVik.Management.Core
{
    public class DeviceComparer
    {
        public static ICollection<DeviceStateMessage> Compare(DeviceInfo device, SccmDevice sccmDevice)
        {
            var deviceStateMessages = new List<DeviceStateMessage>();


            // The GUID check runs only when the local device has a GUID. If the Sccm side is null,
            // Object.Equals returns false, so that case is reported as a mismatch.
            if (device.SMBiosGuid.HasValue && !Object.Equals(device.SMBiosGuid, sccmDevice.SMBiosGuid))
            {
                deviceStateMessages.Add(new DeviceStateMessage(DeviceStateMessageType.UnexpectedSmBiosGuid, null));
            }

            foreach (var dva in device.DeviceVariableAssignments)
            {
                // Names match ignoring case. If the Sccm device has duplicates, the first one
                // wins.
                var sccmDeviceVariable = sccmDevice.DeviceVariables.FirstOrDefault(x => x.Name.Equals(dva.VariableName, StringComparison.InvariantCultureIgnoreCase));
                if (sccmDeviceVariable == null)
                {
                    deviceStateMessages.Add(new DeviceStateMessage(DeviceStateMessageType.DeviceVariableMissingInSccm, dva.VariableName));
                    continue;
                }
                // Values are also compared ignoring case, so "ON" and "on" count as equal. Because
                // both branches continue, each variable yields at most one message.
                if (!sccmDeviceVariable.Value.Equals(dva.Value, StringComparison.InvariantCultureIgnoreCase))
                {
                    deviceStateMessages.Add(new DeviceStateMessage(DeviceStateMessageType.UnexpectedDeviceVariable, dva.VariableName));
                    continue;
                }
            }

            return deviceStateMessages;
        }
    }
}
