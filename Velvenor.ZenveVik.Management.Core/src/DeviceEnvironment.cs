/*
 * Builds named string variables describing a device, its device type's variable definitions and
 * its staging state, and substitutes them into text written as %Name%. CreateEnvironmentVariables
 * loads the device with its type, definitions and assignments in one query. It emits a fixed set
 * of device entries plus six to eight entries per defined variable.
 * CreateDeviceStagingEnvironmentVariables turns a StagingState row into entries. Expand replaces
 * markers case-insensitively, then optionally expands process environment variables. The only
 * instance state is the script directory passed to the constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Velvenor.ZenveVik.Management.Common;
using Velvenor.ZenveVik.Management.Common.DeviceTypes;
using Velvenor.ZenveVik.Management.DataAccess;

namespace Velvenor.ZenveVik.Management.Core
{
    public class DeviceEnvironment : IDeviceEnvironment
    {
        
        /// <summary>
        /// These public names are also used by DeviceEnvironmentVariableCollection when it appends
        /// entries after creation. None of them ever gets the caller's prefix.
        /// </summary>
        public const string ZENVEVIK_SCRIPT_DIRECTORY = "ZenveVik.ScriptDir";
        public const string ZENVEVIK_USER_NAME = "ZenveVik.UserName";
        public const string DELETE_SCCM_OBJECT = "DeleteSccmObject";
        public const string CLEAR_PXE = "ClearPxe";

        private const string DEVICE_NAME = "DeviceName";
        private const string DEVICE_MAC_ADDRESS = "DeviceMacAddress";
        private const string DEVICE_SM_BIOS_GUID = "DeviceSMBiosGuid";
        private const string DEVICE_Type = "DeviceType";
        private const string DEVICE_STAGING_COLLECTION_ID = "DeviceStagingCollectionID";

        /// <summary>
        /// Per-variable names are built as DEVICE_VARIABLE, the bracketed variable name and one
        /// suffix. For a variable "Site", the data type entry is "DeviceVariable[Site].DataType".
        /// </summary>
        private const string DEVICE_VARIABLE = "DeviceVariable";
        private const string DEVICE_VARIABLE_DATATYPE = ".DataType";
        private const string DEVICE_VARIABLE_VARIABLE_NAME = ".VariableName";
        private const string DEVICE_VARIABLE_VARIABLE_DISPLAY_NAME = ".VariableDisplayName";
        private const string DEVICE_VARIABLE_VARIABLE_REQUIRED = ".Required";
        private const string DEVICE_VARIABLE_VALUE = ".Value";
        private const string DEVICE_VARIABLE_DEFAULT_VALUE = ".DefaultValue";
        private const string DEVICE_VARIABLE_VALIDATION_PATTERN = ".ValidationPattern";

        private const string BRACKET_LEFT = "[";
        private const string BRACKET_RIGHT = "]";

        private const string STAGING_STATE_COLLECTION_ID = "StagingState.CollectionID";
        private const string STAGING_STATE_ERROR_MESSAGE = "StagingState.ErrorMessage";
        private const string STAGING_STATE_ERROR_ARGUMENT = "StagingState.ErrorArgument";
        private const string STAGING_STATE_ERROR_CLASS = "StagingState.ErrorClass";
        private const string STAGING_STATE_WAITING_FOR_COLLECTION_MEMBERSHIP_TIME = "StagingState.WaitingForCollectionMembershipTime";
        private const string STAGING_STATE_READY_TO_STAGE_TIME = "StagingState.ReadyToStageTime";
        private const string STAGING_STATE_SEQUENCE_START_TIME = "StagingState.SequenceStartTime";
        private const string STAGING_STATE_LATEST_MESSAGE_TIME = "StagingState.LatestMessageTime";
        private const string STAGING_STATE_TASK_SEQUENCE_NAME = "StagingState.TaskSequenceName";
        private const string STAGING_STATE_TASK_SEQUENCE_ID = "StagingState.TaskSequenceID";
        private const string STAGING_STATE_CONFIRMED_MANUALLY = "StagingState.ConfirmedManually";

        /// <summary>
        /// Expand looks for a name wrapped in this mark on both sides, e.g. "%DeviceName%".
        /// </summary>
        private const string MARK_VARIABLE = "%";

        /// <summary>
        /// Emitted first, unprefixed, as ZENVEVIK_SCRIPT_DIRECTORY in every collection from
        /// CreateEnvironmentVariables.
        /// </summary>
        private readonly string scriptDir;

        public DeviceEnvironment(string scriptDir)
        {
            this.scriptDir = scriptDir;
        }

        /// <summary>
        /// The prefix goes before device-level names and before per-variable names. It does not go
        /// before the script directory or the DefaultValue and ValidationPattern entries. With
        /// prefix "Old." you get "Old.DeviceName" but "DeviceVariable[Site].DefaultValue". Any
        /// exception is logged and an empty collection is returned rather than a partial one. That
        /// includes an unknown deviceID, where SingleOrDefault yields null and the first property
        /// access throws.
        /// </summary>
        public DeviceEnvironmentVariableCollection CreateEnvironmentVariables(ZenveVikEntities context, int deviceID, string prefixEnvironmentVariable = "")
        {
            try
            {
                var variables = new List<DeviceEnvironmentVariable>();

                variables.Add(new DeviceEnvironmentVariable { Name = ZENVEVIK_SCRIPT_DIRECTORY, Value = scriptDir });

                // The Include paths load the type's variable definitions, their typed subrecords
                // and the enum default value, plus the device's assignments, so the loop below can
                // read them.
                var device = context.Device.Include("DeviceType.DeviceVariable.BoolDeviceVariable")
                    .Include("DeviceType.DeviceVariable.StringDeviceVariable")
                    .Include("DeviceType.DeviceVariable.EnumDeviceVariable.EnumValue")
                    .Include("DeviceVariableAssignment")
                    .SingleOrDefault(x => x.ID == deviceID);

                variables.Add(new DeviceEnvironmentVariable { Name = prefixEnvironmentVariable + DEVICE_NAME, Value = device.Name });
                variables.Add(new DeviceEnvironmentVariable { Name = prefixEnvironmentVariable + DEVICE_MAC_ADDRESS, Value = device.MacAddress });
                // A missing GUID becomes an empty string rather than null.
                variables.Add(new DeviceEnvironmentVariable { Name = prefixEnvironmentVariable + DEVICE_SM_BIOS_GUID, Value = device.SMBiosGuid.HasValue ? device.SMBiosGuid.Value.ToString() : String.Empty });
                variables.Add(new DeviceEnvironmentVariable { Name = prefixEnvironmentVariable + DEVICE_Type, Value = device.DeviceType.Name });
                variables.Add(new DeviceEnvironmentVariable { Name = prefixEnvironmentVariable + DEVICE_STAGING_COLLECTION_ID, Value = device.DeviceType.CollectionID });

                foreach (var deviceVariableEntity in device.DeviceType.DeviceVariable)
                {
                    // DataType is stored as a number and cast to the enum. A number outside the
                    // handled cases reaches the default branch and gets no default-value entry.
                    var dataType = (DeviceVariableDataType)deviceVariableEntity.DataType;

                    // For VariableName "Site" this yields "DeviceVariable[Site]". The prefix is
                    // added separately at each use.
                    var variableName = String.Format("{0}{1}{2}{3}", DEVICE_VARIABLE, BRACKET_LEFT, deviceVariableEntity.VariableName, BRACKET_RIGHT);
                    variables.Add(new DeviceEnvironmentVariable { Name = String.Format("{0}{1}", prefixEnvironmentVariable + variableName, DEVICE_VARIABLE_DATATYPE), Value = dataType.ToString() });
                    variables.Add(new DeviceEnvironmentVariable { Name = String.Format("{0}{1}", prefixEnvironmentVariable + variableName, DEVICE_VARIABLE_VARIABLE_NAME), Value = deviceVariableEntity.VariableName });
                    variables.Add(new DeviceEnvironmentVariable { Name = String.Format("{0}{1}", prefixEnvironmentVariable + variableName, DEVICE_VARIABLE_VARIABLE_DISPLAY_NAME), Value = deviceVariableEntity.DisplayName });
                    variables.Add(new DeviceEnvironmentVariable { Name = String.Format("{0}{1}", prefixEnvironmentVariable + variableName, DEVICE_VARIABLE_VARIABLE_REQUIRED), Value = deviceVariableEntity.Required.ToString() });
                    // A device with no assignment for this variable gets a null value.
                    variables.Add(new DeviceEnvironmentVariable { Name = String.Format("{0}{1}", prefixEnvironmentVariable + variableName, DEVICE_VARIABLE_VALUE), Value = device.DeviceVariableAssignment.Where(x => x.DeviceVariableID == deviceVariableEntity.ID).Select(x => x.Value).FirstOrDefault() });

                    // The bare bracketed name carries the same value as the ".Value" entry, so
                    // both %DeviceVariable[Site]% and %DeviceVariable[Site].Value% expand to the
                    // assignment.
                    variables.Add(new DeviceEnvironmentVariable { Name = prefixEnvironmentVariable + variableName, Value = device.DeviceVariableAssignment.Where(x => x.DeviceVariableID == deviceVariableEntity.ID).Select(x => x.Value).FirstOrDefault() });
                    
                    // Adds type-specific entries named without the prefix. String adds two, Bool
                    // adds one, Enum adds one.
                    switch (dataType)
                    {
                        case DeviceVariableDataType.String:
                            variables.Add(new DeviceEnvironmentVariable { Name = String.Format("{0}{1}", variableName, DEVICE_VARIABLE_DEFAULT_VALUE), Value = deviceVariableEntity.StringDeviceVariable.DefaultValue });
                            variables.Add(new DeviceEnvironmentVariable { Name = String.Format("{0}{1}", variableName, DEVICE_VARIABLE_VALIDATION_PATTERN), Value = deviceVariableEntity.StringDeviceVariable.ValidationPattern });
                            break;
                        case DeviceVariableDataType.Bool:
                            variables.Add(new DeviceEnvironmentVariable { Name = String.Format("{0}{1}", variableName, DEVICE_VARIABLE_DEFAULT_VALUE), Value = deviceVariableEntity.BoolDeviceVariable.DefaultValue.ToString() });
                            break;
                        case DeviceVariableDataType.Enum:
                            // When a default is set, the emitted value is the related EnumValue's
                            // ValueName. Otherwise it is an empty string.
                            if (deviceVariableEntity.EnumDeviceVariable.DefaultValue != null)
                                variables.Add(new DeviceEnvironmentVariable { Name = String.Format("{0}{1}", variableName, DEVICE_VARIABLE_DEFAULT_VALUE), Value = deviceVariableEntity.EnumDeviceVariable.EnumValue.ValueName });
                            else
                                variables.Add(new DeviceEnvironmentVariable { Name = String.Format("{0}{1}", variableName, DEVICE_VARIABLE_DEFAULT_VALUE), Value = String.Empty });
                            break;
                        default:
                            break;
                    }
                }

                return new DeviceEnvironmentVariableCollection(variables);
            }
            catch (Exception ex)
            {
                // Failures are only logged here. Callers cannot tell an empty result from a failed
                // one.
                Log.Error("CreateEnvironmentVariables failed", ex);
                return new DeviceEnvironmentVariableCollection();
            }
        }

        /// <summary>
        /// A null stagingState yields an empty list. Names are never prefixed. Set timestamps use
        /// "yyyy-MM-dd HH:mm:ss.fff". Unset nullable fields become null values, which Expand
        /// substitutes as empty text.
        /// </summary>
        public IEnumerable<DeviceEnvironmentVariable> CreateDeviceStagingEnvironmentVariables(DataAccess.StagingState stagingState)
        {
            var stagingStateVariables = new List<DeviceEnvironmentVariable>();

            if (stagingState != null)
            {
                stagingStateVariables.Add(new DeviceEnvironmentVariable { Name = STAGING_STATE_COLLECTION_ID, Value = stagingState.CollectionID });
                stagingStateVariables.Add(new DeviceEnvironmentVariable { Name = STAGING_STATE_ERROR_MESSAGE, Value = stagingState.ErrorMessage });
                stagingStateVariables.Add(new DeviceEnvironmentVariable { Name = STAGING_STATE_ERROR_ARGUMENT, Value = stagingState.ErrorArgument });
                // ToString on a nullable that has a value returns the text of that value.
                stagingStateVariables.Add(new DeviceEnvironmentVariable { Name = STAGING_STATE_ERROR_CLASS, Value = stagingState.ErrorClass.HasValue ? stagingState.ErrorClass.ToString() : null });
                stagingStateVariables.Add(new DeviceEnvironmentVariable { Name = STAGING_STATE_WAITING_FOR_COLLECTION_MEMBERSHIP_TIME, Value = stagingState.WaitingForCollectionMembershipTime.HasValue ? stagingState.WaitingForCollectionMembershipTime.Value.ToString("yyyy-MM-dd HH:mm:ss.fff") : null });
                stagingStateVariables.Add(new DeviceEnvironmentVariable { Name = STAGING_STATE_READY_TO_STAGE_TIME, Value = stagingState.ReadyToStageTime.HasValue ? stagingState.ReadyToStageTime.Value.ToString("yyyy-MM-dd HH:mm:ss.fff") : null });
                stagingStateVariables.Add(new DeviceEnvironmentVariable { Name = STAGING_STATE_SEQUENCE_START_TIME, Value = stagingState.SequenceStartTime.HasValue ? stagingState.SequenceStartTime.Value.ToString("yyyy-MM-dd HH:mm:ss.fff") : null });
                stagingStateVariables.Add(new DeviceEnvironmentVariable { Name = STAGING_STATE_LATEST_MESSAGE_TIME, Value = stagingState.LatestMessageTime.HasValue ? stagingState.LatestMessageTime.Value.ToString("yyyy-MM-dd HH:mm:ss.fff") : null });
                stagingStateVariables.Add(new DeviceEnvironmentVariable { Name = STAGING_STATE_TASK_SEQUENCE_NAME, Value = stagingState.TaskSequenceName });
                stagingStateVariables.Add(new DeviceEnvironmentVariable { Name = STAGING_STATE_TASK_SEQUENCE_ID, Value = stagingState.TaskSequenceID });
                stagingStateVariables.Add(new DeviceEnvironmentVariable { Name = STAGING_STATE_CONFIRMED_MANUALLY, Value = stagingState.ConfirmedManually.ToString() });
            }

            return stagingStateVariables;
        }

        /// <summary>
        /// Null or empty input returns an empty string. Variables are applied in sequence order, so
        /// text inserted by an earlier variable can be matched by a later one. If A's value is
        /// "%B%" and B comes later, %A% ends up as B's value. With duplicate names the first entry
        /// replaces every marker, leaving nothing for later entries.
        /// </summary>
        public String Expand(IEnumerable<DeviceEnvironmentVariable> variables, String value, bool expandSystemEnvironmentVariables = true)
        {
            if (String.IsNullOrEmpty(value))
                return String.Empty;

            var expandedValue = value;

            foreach (var variable in variables)
            {
                var markedVariable = String.Format("{0}{1}{0}", MARK_VARIABLE, variable.Name);
                // Ordinal ignore-case matching makes %devicename% match DeviceName.
                var pos = expandedValue.IndexOf(markedVariable, StringComparison.OrdinalIgnoreCase);
                while (pos >= 0)
                {
                    // A null value is concatenated as empty, so the marker is removed. Each search
                    // continues after the inserted value, so a value containing its own marker is kept.
                    expandedValue = expandedValue.Substring(0, pos) + variable.Value + expandedValue.Substring(pos + markedVariable.Length);
                    // Example: in "a%N%b" with N = "xy", the marker is found at 1, the text
                    // becomes "axyb", and the next search starts at 3.
                    pos = expandedValue.IndexOf(markedVariable, pos + (variable.Value ?? String.Empty).Length, StringComparison.OrdinalIgnoreCase);
                }
            }

            // Runs after the device variables, so any remaining %NAME% matching a process
            // environment variable is replaced. Unknown names are left as they are.
            if (expandSystemEnvironmentVariables)
                expandedValue = Environment.ExpandEnvironmentVariables(expandedValue);

            return expandedValue;
        }

        #region Logging

        /// <summary>
        /// The logger is named after the declaring type, DeviceEnvironment.
        /// </summary>
        private static readonly log4net.ILog Log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        #endregion
    }
}
