/*
 * Holds fixed result messages for management actions, grouped by the object they act on, with one
 * text for success and one for failure per action. Every member is a compile-time constant string
 * with no logic, so a changed text takes effect where it is read only after that code is rebuilt.
 */
namespace Velvenor.ZenveVik.Management.Core
{
    /// <summary>
    /// The class is internal, so these names can be reached only from this assembly; it holds
    /// constants only and needs no instance.
    /// </summary>
    internal class ActionText
    {
        #region Device Type
        /// <summary>
        /// Success texts read '&lt;Verb&gt; &lt;Object&gt; completed successfully' and failure
        /// texts read '&lt;Verb&gt; &lt;Object&gt; failed', with the object written in the same
        /// joined form as the region's type name.
        /// </summary>
        public const string ADD_DEVICETYPE_SUCCESS = "Add DeviceType completed successfully";
        public const string ADD_DEVICETYPE_FAILED = "Add DeviceType failed";

        public const string UPDATE_DEVICETYPE_SUCCESS = "Update DeviceType completed successfully";
        public const string UPDATE_DEVICETYPE_FAILED = "Update DeviceType failed";

        public const string DELETE_DEVICETYPE_SUCCESS = "Delete DeviceType completed successfully";
        public const string DELETE_DEVICETYPE_FAILED = "Delete DeviceType failed";
        #endregion
        #region Device
        public const string ADD_DEVICE_SUCCESS = "Add Device completed successfully";
        public const string ADD_DEVICE_FAILED = "Add Device failed";

        /// <summary>
        /// Copy and Replace appear only in the Device region; no other object here has texts for
        /// them.
        /// </summary>
        public const string COPY_DEVICE_SUCCESS = "Copy Device completed successfully";
        public const string COPY_DEVICE_FAILED = "Copy Device failed";

        public const string REPLACE_DEVICE_SUCCESS = "Replace Device completed successfully";
        public const string REPLACE_DEVICE_FAILED = "Replace Device failed";

        public const string UPDATE_DEVICE_SUCCESS = "Update Device completed successfully";
        public const string UPDATE_DEVICE_FAILED = "Update Device failed";

        public const string DELETE_DEVICE_SUCCESS = "Delete Device completed successfully";
        public const string DELETE_DEVICE_FAILED = "Delete Device failed";

        /// <summary>
        /// These texts belong to the action that StagingManagerWrapper.ConfirmStagingStates carries
        /// out, but that method reports its failures to the logger with
        /// ActionType.ConfirmStagingState rather than with these strings.
        /// </summary>
        public const string CONFIRM_STAGINGSTATE_SUCCESS = "Confirm StagingState completed successfully";
        public const string CONFIRM_STAGINGSTATE_FAILED = "Confirm StagingState failed";

        /// <summary>
        /// The message reads 'Stage Device' for a call that may cover many devices, so it carries
        /// no count or device name.
        /// </summary>
        public const string STAGE_DEVICES_SUCCESS = "Stage Device completed successfully";
        public const string STAGE_DEVIES_FAILED = "Stage Device failed";

        public const string SYNCHRONIZE_DEVICES_SUCCESS = "Synchronize Device completed successfully";
        public const string SYNCHRONIZE_DEVIES_FAILED = "Synchronize Device failed";

        /// <summary>
        /// Synchronize and Execute Device Command texts close the Device region; like the others,
        /// they carry no device name or error detail.
        /// </summary>
        public const string EXECUTE_DEVICECOMMAND_SUCCESS = "Execute Device Command completed successfully";
        public const string EXECUTE_DEVICECOMMAND_FAILED = "Execute Device Command failed";
        #endregion
        #region Software Collection Type
        public const string ADD_SOFTWARECOLLECTIONTYPE_SUCCESS = "Add SofwareCollectionType completed successfully";
        public const string ADD_SOFTWARECOLLECTIONTYPE_FAILED = "Add SoftwareCollectionType failed";

        public const string UPDATE_SOFTWARECOLLECTIONTYPE_SUCCESS = "Update SoftwareCollectionType completed successfully";
        public const string UPDATE_SOFTWARECOLLECTIONTYPE_FAILED = "Update SoftwareCollectionType failed";

        public const string DELETE_SOFTWARECOLLECTIONTYPE_SUCCESS = "Delete SoftwareCollectionType completed successfully";
        public const string DELETE_SOFTWARECOLLECTIONTYPE_FAILED = "Delete SoftwareCollectionType failed";
        #endregion
        #region Sofware Collection
        /// <summary>
        /// These texts cover bulk software collection updates and the deleting or resetting of a
        /// SoftwareAssignmentState, the state that SoftwareStateFactory counts for each resource.
        /// </summary>
        public const string UPDATE_SOFTWARECOLLECTIONS_SUCCESS = "Update SoftwareCollections completed successfully";
        public const string UPDATE_SOFTWARECOLLECTIONS_FAILED = "Update SoftwareCollections failed";

        public const string DELETE_SOFTWAREASSIGNMENTSTATE_SUCCESS = "Delete SoftwareAssignmentState completed successfully";
        public const string DELETE_SOFTWAREASSIGNMENTSTATE_FAILED = "Delete SoftwareAssignmentState failed";

        public const string RESET_SOFTWAREASSIGNMENTSTATE_SUCCESS = "Reset SoftwareAssignmentState completed successfully";
        public const string RESET_SOFTWAREASSIGNMENTSTATE_FAILED = "Reset SoftwareAssignmentState failed";

        #endregion
        #region Device Settings
        /// <summary>
        /// Device settings texts name the concrete fields changed, MacAddress and SMBiosGuid, and
        /// put the object first on success instead of using the usual verb-first pattern.
        /// </summary>
        public const string MODIFY_DEVICE_MAC_GUID_SUCCESS = "MacAddress and/or SMBiosGuid modified successfully";
        public const string MODIFY_DEVICE_MAC_GUID_FAILED = "Modify MacAddress and/or SMBiosGuid failed";

        public const string APPLY_DEVICE_CONFIG_SUCCESS = "Config applied successfully";
        public const string APPLY_DEVICE_CONFIG_FAILED = "Apply config failed";

        #endregion
        #region Device Group
        /// <summary>
        /// The group regions repeat the DeviceType pattern: add, update and delete, each with a
        /// success text and a failed text.
        /// </summary>
        public const string ADD_DEVICEGROUP_SUCCESS = "Add DeviceGroup completed successfully";
        public const string ADD_DEVICEGROUP_FAILED = "Add DeviceGroup failed";

        public const string UPDATE_DEVICEGROUP_SUCCESS = "Update DeviceGroup completed successfully";
        public const string UPDATE_DEVICEGROUP_FAILED = "Update DeviceGroup failed";

        public const string DELETE_DEVICEGROUP_SUCCESS = "Delete DeviceGroup completed successfully";
        public const string DELETE_DEVICEGROUP_FAILED = "Delete DeviceGroup failed";
        #endregion
        #region Software Collection Group
        public const string ADD_SOFTWARECOLLECTIONGROUP_SUCCESS = "Add SoftwareCollectionGroup completed successfully";
        public const string ADD_SOFTWARECOLLECTIONGROUP_FAILED = "Add SoftwareCollectionGroup failed";

        public const string UPDATE_SOFTWARECOLLECTIONGROUP_SUCCESS = "Update SoftwareCollectionGroup completed successfully";
        public const string UPDATE_SOFTWARECOLLECTIONGROUP_FAILED = "Update SoftwareCollectionGroup failed";

        public const string DELETE_SOFTWARECOLLECTIONGROUP_SUCCESS = "Delete SoftwareCollectionGroup completed successfully";
        public const string DELETE_SOFTWARECOLLECTIONGROUP_FAILED = "Delete SoftwareCollectionGroup failed";
        #endregion
        #region Role
        /// <summary>
        /// Role and Profile success constants use the _SUCCESSFUL suffix instead of _SUCCESS, but
        /// their message text keeps the common 'completed successfully' wording.
        /// </summary>
        public const string ADD_ROLE_SUCCESSFUL = "Add Role completed successfully";
        public const string ADD_ROLE_FAILED = "Add Role failed";

        public const string UPDATE_ROLE_SUCCESSFUL = "Update Role completed successfully";
        public const string UPDATE_ROLE_FAILED = "Update Role failed";

        public const string DELETE_ROLE_SUCCESSFUL = "Delete Role completed successfully";
        public const string DELETE_ROLE_FAILED = "Delete Role failed";
        #endregion
        #region Profile
        public const string ADD_PROFILE_SUCCESSFUL = "Add Profile completed successfully";
        public const string ADD_PROFILE_FAILED = "Add Profile failed";

        public const string UPDATE_PROFILE_SUCCESSFUL = "Update Profile completed successfully";
        public const string UPDATE_PROFILE_FAILED = "Update Profile failed";

        public const string DELETE_PROFILE_SUCCESSFUL = "Delete Profile completed successfully";
        public const string DELETE_PROFILE_FAILED = "Delete Profile failed";
        #endregion

        #region JobQueue
        /// <summary>
        /// JobQueue success texts drop 'completed' and read '&lt;Object&gt; started/stopped
        /// successfully', while the failure texts keep the 'Start/Stop JobQueue failed' form.
        /// </summary>
        public const string START_JOBQUEUE_SUCCESSFUL = "JobQueue started successfully";
        public  const string START_JOBQUEUE_FAILED = "Start JobQueue failed";

       
        public const string STOP_JOBQUEUE_SUCCESSFUL = "JobQueue stopped successfully";
        public  const string STOP_JOBQUEUE_FAILED = "Stop JobQueue failed";
        #endregion
    }
}
