/*
 * Every public overload selects its source and target enum types by its signature. Except for the
 * device and import state switches, each one hands the value to the private Map method, so
 * overload resolution alone decides which pair applies. The server-to-web overloads are plain
 * static methods. The web-to-server ones are extension methods and exist only for some enums, so
 * most server enums convert one way only. Through Map, a number that matches no target member
 * passes through as an undefined value rather than failing.
 */
using System;

using Service = Velvenor.ZenveVik.Management.Common;

namespace Velvenor.ZenveVik.Management.Webpage.Models
{
    /// <summary>
    /// Maps the server's enums to the web console's own and back. A member goes to the member of
    /// the same name; where the two sides name a value differently (Success/Completed,
    /// Group/UserGroup, ...) it goes to the member of the same number, which both sides keep as
    /// the stored value. Device and import states, whose members match neither way, are mapped
    /// one by one.
    /// </summary>
    public static class EnumConverter
    {
        #region Server to web

        /// <summary>
        /// A new enum pair needs its own overload here, because Map is private. There is no
        /// implicit conversion between enum types, so a call with an enum that has no matching
        /// overload does not compile.
        /// </summary>
        public static DeviceActionContext ConvertToWebpageEnum(Service.DeviceActions.DeviceActionContext value) { return Map<DeviceActionContext>(value); }
        public static DeviceActionType ConvertToWebpageEnum(Service.DeviceActions.DeviceActionType value) { return Map<DeviceActionType>(value); }
        public static DeviceActionState ConvertToWebpageEnum(Service.DeviceActions.DeviceActionState value) { return Map<DeviceActionState>(value); }
        public static ProcessOutputType ConvertToWebpageEnum(Service.DeviceActions.OutputType value) { return Map<ProcessOutputType>(value); }
        /// <summary>
        /// DeviceEvent uses this pair in both directions. The trigger and execution time enums must
        /// therefore keep matching names or numbers for an event to convert back to the same value.
        /// </summary>
        public static DeviceEventTime ConvertToWebpageEnum(Service.DeviceTypes.DeviceEventTrigger value) { return Map<DeviceEventTime>(value); }
        public static DeviceStateMessageType ConvertToWebpageEnum(Service.Devices.DeviceStateMessageType value) { return Map<DeviceStateMessageType>(value); }
        public static StatusViewerMessageType ConvertToWebpageEnum(Service.Devices.StatusMessageType value) { return Map<StatusViewerMessageType>(value); }
        public static StatusViewerMessageSeverity ConvertToWebpageEnum(Service.Devices.StatusMessageSeverity value) { return Map<StatusViewerMessageSeverity>(value); }
        public static ImportDeviceAction ConvertToWebpageEnum(Service.DeviceImporting.ImportDeviceAction value) { return Map<ImportDeviceAction>(value); }
        public static ImportDeviceActionState ConvertToWebpageEnum(Service.DeviceImporting.ImportDeviceActionState value) { return Map<ImportDeviceActionState>(value); }
        public static WorkerThreadPoolState ConvertToWebpageEnum(Service.Jobs.WorkerThreadPoolState value) { return Map<WorkerThreadPoolState>(value); }
        public static EditionType ConvertToWebpageEnum(Service.Licensing.EditionType value) { return Map<EditionType>(value); }
        public static ResourceType ConvertToWebpageEnum(Service.ResourceType value) { return Map<ResourceType>(value); }
        public static MemberType ConvertToWebpageEnum(Service.Software.MemberType value) { return Map<MemberType>(value); }
        public static SoftwareAction ConvertToWebpageEnum(Service.Software.SoftwareAction value) { return Map<SoftwareAction>(value); }
        /// <summary>
        /// Here SoftwareSummaryState is linked to the web's SoftwareState even though the type
        /// names differ. Only member names and numbers are compared, never the type names.
        /// </summary>
        public static SoftwareState ConvertToWebpageEnum(Service.Software.SoftwareSummaryState value) { return Map<SoftwareState>(value); }
        public static SoftwareDeploymentIntent ConvertToWebpageEnum(Service.Software.SoftwareDeploymentIntent value) { return Map<SoftwareDeploymentIntent>(value); }
        public static SoftwareAssignmentState ConvertToWebpageEnum(Service.Software.SoftwareAssignmentStateEnum value) { return Map<SoftwareAssignmentState>(value); }
        public static DeploymentEnforcementState ConvertToWebpageEnum(Service.Software.DeploymentEnforcementState value) { return Map<DeploymentEnforcementState>(value); }
        public static ExitCodeType ConvertToWebpageEnum(Service.Software.ExitCodeType value) { return Map<ExitCodeType>(value); }
        public static ResourceAllocationState ConvertToWebpageEnum(Service.Software.ResourceAllocationState value) { return Map<ResourceAllocationState>(value); }
        /// <summary>
        /// DeviceInfo uses this overload to fill the grid's staging state.
        /// </summary>
        public static StagingState ConvertToWebpageEnum(Service.Staging.StagingSummaryState value) { return Map<StagingState>(value); }
        public static StagingStepState ConvertToWebpageEnum(Service.Staging.StagingSequenceStepState value) { return Map<StagingStepState>(value); }
        public static StagingStepType ConvertToWebpageEnum(Service.Staging.StagingSequenceStepType value) { return Map<StagingStepType>(value); }
        public static SummaryState ConvertToWebpageEnum(Service.Users.SummaryState value) { return Map<SummaryState>(value); }
        /// <summary>
        /// DeviceInfo uses this overload for the company compliance state. A device without
        /// compliance data never reaches it and gets None directly.
        /// </summary>
        public static ComplianceState ConvertToWebpageEnum(Service.WindowsUpdates.WindowsUpdateComplianceState value) { return Map<ComplianceState>(value); }
        public static RangeValue ConvertToWebpageEnum(Service.WindowsUpdates.RangeValue value) { return Map<RangeValue>(value); }
        public static WindowsUpdateClassification ConvertToWebpageEnum(Service.WindowsUpdates.WindowsUpdateClassification value) { return Map<WindowsUpdateClassification>(value); }
        public static WindowsUpdateSeverity ConvertToWebpageEnum(Service.WindowsUpdates.WindowsUpdateSeverity value) { return Map<WindowsUpdateSeverity>(value); }
        public static WindowsUpdateState ConvertToWebpageEnum(Service.WindowsUpdates.WindowsUpdateState value) { return Map<WindowsUpdateState>(value); }
        public static WindowsUpdateScanState ConvertToWebpageEnum(Service.WindowsUpdates.WindowsUpdateScanState value) { return Map<WindowsUpdateScanState>(value); }

        /// <summary>
        /// The server tells only whether a device matches SCCM: Compliant is a synchronized device,
        /// Uncompliant one that is not, DeviceError a failed one; Unknown has no state (None).
        /// </summary>
        public static DeviceState ConvertToWebpageEnum(Service.Devices.DeviceState value)
        {
            // Any value other than the three listed falls to default and reads as None. This
            // includes Unknown and any undefined number.
            switch (value)
            {
                case Service.Devices.DeviceState.Compliant:
                    return DeviceState.Synchronized;
                case Service.Devices.DeviceState.Uncompliant:
                    return DeviceState.NotSynchronized;
                case Service.Devices.DeviceState.DeviceError:
                    return DeviceState.Failed;
                default:
                    return DeviceState.None;
            }
        }

        /// <summary>
        /// An import row is a new device, one SCCM already has (Available) or one already managed
        /// (Existing).
        /// </summary>
        public static ImportDeviceState ConvertToWebpageEnum(Service.DeviceImporting.ImportDeviceState value)
        {
            // AvailableInSccm and Equal are the only values matched. Every other value, including
            // undefined numbers, becomes New.
            switch (value)
            {
                case Service.DeviceImporting.ImportDeviceState.AvailableInSccm:
                    return ImportDeviceState.Available;
                case Service.DeviceImporting.ImportDeviceState.Equal:
                    return ImportDeviceState.Existing;
                default:
                    return ImportDeviceState.New;
            }
        }

        #endregion

        #region Web to server

        /// <summary>
        /// The this modifier makes these extension methods. Callers may write
        /// value.ConvertToServiceEnum() or call them statically, as DeviceEvent does.
        /// </summary>
        public static Service.DeviceActions.DeviceActionContext ConvertToServiceEnum(this DeviceActionContext value) { return Map<Service.DeviceActions.DeviceActionContext>(value); }
        public static Service.DeviceActions.DeviceActionType ConvertToServiceEnum(this DeviceActionType value) { return Map<Service.DeviceActions.DeviceActionType>(value); }
        public static Service.DeviceTypes.DeviceEventTrigger ConvertToServiceEnum(this DeviceEventTime value) { return Map<Service.DeviceTypes.DeviceEventTrigger>(value); }
        public static Service.ResourceType ConvertToServiceEnum(this ResourceType value) { return Map<Service.ResourceType>(value); }
        public static Service.Software.MemberType ConvertToServiceEnum(this MemberType value) { return Map<Service.Software.MemberType>(value); }
        public static Service.Software.SoftwareAction ConvertToServiceEnum(this SoftwareAction value) { return Map<Service.Software.SoftwareAction>(value); }
        public static Service.Software.SoftwareSummaryState ConvertToServiceEnum(this SoftwareState value) { return Map<Service.Software.SoftwareSummaryState>(value); }
        public static Service.Software.DeploymentEnforcementState ConvertToServiceEnum(this DeploymentEnforcementState value) { return Map<Service.Software.DeploymentEnforcementState>(value); }
        public static Service.Staging.StagingSummaryState ConvertToServiceEnum(this StagingState value) { return Map<Service.Staging.StagingSummaryState>(value); }
        public static Service.Users.SummaryState ConvertToServiceEnum(this SummaryState value) { return Map<Service.Users.SummaryState>(value); }
        public static Service.WindowsUpdates.WindowsUpdateComplianceState ConvertToServiceEnum(this ComplianceState value) { return Map<Service.WindowsUpdates.WindowsUpdateComplianceState>(value); }

        /// <summary>
        /// The reverse of the device state mapping; the web's waiting and other states have no
        /// server counterpart and become Unknown.
        /// </summary>
        public static Service.Devices.DeviceState ConvertToServiceEnum(this DeviceState value)
        {
            // A round trip keeps the three matched states: Synchronized goes to Compliant and back
            // to Synchronized. None goes to Unknown and back to None.
            switch (value)
            {
                case DeviceState.Synchronized:
                    return Service.Devices.DeviceState.Compliant;
                case DeviceState.NotSynchronized:
                    return Service.Devices.DeviceState.Uncompliant;
                case DeviceState.Failed:
                    return Service.Devices.DeviceState.DeviceError;
                default:
                    return Service.Devices.DeviceState.Unknown;
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Tries the member name first and the number second. For example, a source member Failed
        /// numbered 3 and a target member Failed numbered 5 give 5, because the name wins. A source
        /// member numbered 2 whose name the target lacks gives the target member numbered 2.
        /// </summary>
        private static TTarget Map<TTarget>(Enum value) where TTarget : struct
        {
            TTarget byName;
            // This TryParse overload is case-sensitive and also accepts digit strings, which is
            // what ToString produces for an undefined value. IsDefined rejects parse results the
            // target does not declare, such as a combination of flags or a bare number, and leaves
            // them to the numeric path.
            if (Enum.TryParse(value.ToString(), out byName) && Enum.IsDefined(typeof(TTarget), byName))
            {
                return byName;
            }

            // Convert.ToInt64 reads the boxed enum's underlying integer, and Enum.ToObject builds
            // the target from it without checking that the number is declared. An unmatched value
            // therefore arrives as an undefined TTarget instead of throwing.
            return (TTarget)Enum.ToObject(typeof(TTarget), Convert.ToInt64(value));
        }

        #endregion
    }
}
