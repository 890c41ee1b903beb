/*
 * Decides, for each device group named in a set of profile condition values, whether a device or a
 * device type meets all of that group's conditions. Values are grouped by group ID and name. Each
 * group starts as fulfilled and is ANDed with the check for each of its conditions. The result
 * holds one DeviceGroupComplianceValue per group. Pattern checks use case-insensitive regular
 * expressions built per call. For a device type, a device-variable condition only checks that the
 * variable is defined.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Velvenor.ZenveVik.Management.Common;
using Velvenor.ZenveVik.Management.Common.Devices;
using Velvenor.ZenveVik.Management.Common.DeviceTypes;
using Velvenor.ZenveVik.Management.Common.Permissions;

namespace Velvenor.ZenveVik.Management.Core
{
    public class DeviceGroupComplianceValidator
    {
        /// <summary>
        /// Validates a device whether or not this device fulfills the profile and devicegroupcondition.
        /// </summary>
        /// <param name="device">The device to validate.</param>
        /// <param name="profileConditionValues">The profilecondition of the group that has assigned to this device.</param>
        /// <param name="deviceTypeName">The name of the devicetype, the device to validate belongs to.</param>
        /// <returns>a collection of devicegroup compliances</returns>
        public static ICollection<DeviceGroupComplianceValue> Validate(Device device, IEnumerable<ProfileConditionValue> profileConditionValues, string deviceTypeName)
        {
            if (device == null)
                throw new ArgumentNullException("device");
            if (profileConditionValues == null)
                throw new ArgumentNullException("profileConditionValues");
            if (String.IsNullOrEmpty(deviceTypeName))
                throw new ArgumentException("deviceTypeName is null or empty");

            var result = new List<DeviceGroupComplianceValue>();

            // The key is the ID-and-name pair, so one ID seen with two names gives two results.
            // Groups keep the order of their first appearance. Empty input returns an empty list.
            foreach (var group in from profileConditionValue in profileConditionValues
                                  group profileConditionValue by new { profileConditionValue.DeviceGroupID, profileConditionValue.DeviceGroupName }
                                  into grp
                                  select grp)
            {
                // &= does not short-circuit, so every condition in a group is still evaluated
                // after one fails. A bad pattern later in the group therefore still throws.
                // Condition types missing from the switch leave the flag unchanged.
                var isFulfilled = true; // assume that this device is fulfilled

                foreach (var profileConditionValue in group)
                {
                    switch (profileConditionValue.Type)
                    {
                        case ConditionType.DeviceVariableCondition:
                            // Pairs each assignment's variable name with its value. The lookup
                            // below throws if two names are equal ignoring case.
                            var deviceVariableAssignments = device.DeviceVariableAssignments.Select(x => new KeyValuePair<string, string>(x.DeviceVariable.VariableName, x.Value));
                            isFulfilled &= ValidateDeviceVariableAssignments(deviceVariableAssignments, profileConditionValue.Name, profileConditionValue.Pattern);
                            break;
                        case ConditionType.DeviceNameCondition:
                            // IsMatch finds the pattern anywhere, so "PC" matches "Lab-PC-01"
                            // unless the pattern is anchored. A null device name makes IsMatch
                            // throw.
                            isFulfilled &= ValidateDeviceName(device.Name, profileConditionValue.Pattern);
                            break;
                        case ConditionType.DeviceTypeNameCondition:
                            // The type name comes from the argument, not from the device, and was
                            // checked non-empty above.
                            isFulfilled &= ValidateDeviceTypeName(deviceTypeName, profileConditionValue.Pattern);
                            break;
                    }
                }

                var deviceGroupComplianceValue = new DeviceGroupComplianceValue
                {
                    DeviceGroupID = group.Key.DeviceGroupID,
                    DeviceGroupName = group.Key.DeviceGroupName,
                    Fulfilled = isFulfilled
                };
                result.Add(deviceGroupComplianceValue);
            }

            return result;
        }

        /// <summary>
        /// Validates a device whether or not this device type fulfills the profile and devicegroupcondition.
        /// </summary>
        /// <param name="deviceType">The device type to validate.</param>
        /// <param name="profileConditionValues">The profilecondition of the group that has assigned to this device.</param>
        /// <returns>a collection of devicegroup compliances</returns>
        public static ICollection<DeviceGroupComplianceValue> Validate(DeviceType deviceType, IEnumerable<ProfileConditionValue> profileConditionValues)
        {
            var result = new List<DeviceGroupComplianceValue>();

            foreach (var group in from profileConditionValue in profileConditionValues
                                  group profileConditionValue by new { profileConditionValue.DeviceGroupID, profileConditionValue.DeviceGroupName }
                                  into grp
                                  select grp)
            {
                var isFulfilled = true; // assume that this device is fulfilled

                foreach (var profileConditionValue in group)
                {
                    switch (profileConditionValue.Type)
                    {
                        case ConditionType.DeviceVariableCondition:
                            // Only checks that the type defines the variable. The condition's
                            // pattern is not applied.
                            var deviceVariables = deviceType.DeviceVariables.Select(x => x.VariableName);
                            isFulfilled &= ValidateDeviceVariables(deviceVariables, profileConditionValue.Name, profileConditionValue.Pattern);
                            break;
                        case ConditionType.DeviceNameCondition:
                            // DeviceType.Name is not a valid device name, ignore it
                            break;
                        case ConditionType.DeviceTypeNameCondition:
                            isFulfilled &= ValidateDeviceTypeName(deviceType.Name, profileConditionValue.Pattern);
                            break;
                    }
                }

                var deviceGroupComplianceValue = new DeviceGroupComplianceValue
                {
                    DeviceGroupID = group.Key.DeviceGroupID,
                    DeviceGroupName = group.Key.DeviceGroupName,
                    Fulfilled = isFulfilled
                };
                result.Add(deviceGroupComplianceValue);
            }

            return result;
        }

        /// <summary>
        /// The pattern argument is not used. Returns true only if exactly one name matches ignoring
        /// case. Two such names make SingleOrDefault throw.
        /// </summary>
        private static bool ValidateDeviceVariables(IEnumerable<String> deviceVariables, String variableName, String pattern)
        {
            return deviceVariables.SingleOrDefault(x => x.Equals(variableName, StringComparison.InvariantCultureIgnoreCase)) != null;
        }

        private static bool ValidateDeviceVariableAssignments(IEnumerable<KeyValuePair<string, string>> deviceVariableAssignments, string variableName, string pattern)
        {
            // When nothing matches, SingleOrDefault returns a default KeyValuePair whose null Key
            // signals "not assigned".
            var deviceVariableAssignment = deviceVariableAssignments.SingleOrDefault(x => x.Key.Equals(variableName, StringComparison.InvariantCultureIgnoreCase));
            if (deviceVariableAssignment.Key == null)
                return false;

            var regex = new Regex(pattern, RegexOptions.IgnoreCase);
            // A null value is matched as empty, so a pattern like "^$" accepts an assignment with
            // no value.
            var variableValue = deviceVariableAssignment.Value != null ? deviceVariableAssignment.Value : String.Empty;

            return regex.IsMatch(variableValue);
        }

        private static bool ValidateDeviceName(string deviceName, string pattern)
        {
            // A new Regex is built on each call. A null or invalid pattern throws here.
            var regex = new Regex(pattern, RegexOptions.IgnoreCase);
            return regex.IsMatch(deviceName);
        }

        private static bool ValidateDeviceTypeName(string deviceTypeName, string pattern)
        {
            // Same matching rules as device names: case-insensitive, unanchored unless the pattern
            // says otherwise.
            var regex = new Regex(pattern, RegexOptions.IgnoreCase);
            return regex.IsMatch(deviceTypeName);
        }
    }
}
