/*
 * Defines a static holder of public string constants and nothing else: no methods, no state and no
 * required call order. Each value is an upper-case, underscore-separated code, and in most cases
 * it is spelled exactly like its identifier. The cases where the value and identifier differ are
 * flagged at their lines. Because the members are const, the compiler copies each value into every
 * assembly that references it, so a changed value reaches another assembly only once that assembly
 * is rebuilt.
 */
namespace Velvenor.ZenveVik.Management.Lang
{
    /// <summary>
    /// As a static class it cannot be instantiated, so members are reached as
    /// ExceptionExpression.NAME. Because they are compile-time constants, they can also serve as
    /// switch case labels and attribute arguments.
    /// </summary>
    public static class ExceptionExpression
    {
        /// <summary>
        /// These first three codes have no operation prefix. Most codes further down join an
        /// operation or subject to an ending such as FAILED, NOT_FOUND, ALREADY_EXISTS, NOT_VALID
        /// or NOT_ALLOWED.
        /// </summary>
        public const string COMMUNICATION_ERROR = "COMMUNICATION_ERROR";
        public const string SECURITY_ERROR = "SECURITY_ERROR";
        public const string UNKNOWN_ERROR = "UNKNOWN_ERROR";
        public const string GET_VERSION_INFO_FAILED = "GET_VERSION_INFO_FAILED";
        public const string GET_LICENSE_INFO_FAILED = "GET_LICENSE_INFO_FAILED";
        public const string LICENSE_EXPIRED = "LICENSE_EXPIRED";
        public const string ACCESS_DENIED = "ACCESS_DENIED";
        /// <summary>
        /// The five constants ending in REACHED form one run. Their values match their identifiers,
        /// so nameof on any of them yields the same text as the constant.
        /// </summary>
        public const string MAXIMUM_NUMBER_OF_DEVICES_REACHED = "MAXIMUM_NUMBER_OF_DEVICES_REACHED";
        public const string MAXIMUM_NUMBER_OF_DEVICE_TYPES_REACHED = "MAXIMUM_NUMBER_OF_DEVICE_TYPES_REACHED";
        public const string STAGING_LIMIT_REACHED = "STAGING_LIMIT_REACHED";
        public const string SW_ASSIGNMENT_DEVICE_LIMIT_REACHED = "SW_ASSIGNMENT_DEVICE_LIMIT_REACHED";
        public const string SW_ASSIGNMENT_USER_LIMIT_REACHED = "SW_ASSIGNMENT_USER_LIMIT_REACHED";
        public const string GET_SERVER_STATE_FAILED = "GET_SERVER_STATE_FAILED";
        public const string LIST_DEVICE_GROUP_COMPLIANCE_VALUES_FAILED = "LIST_DEVICE_GROUP_COMPLIANCE_VALUES_FAILED";
        /// <summary>
        /// From here through GET_DEVICE_TYPE_COUNT_FAILED, the codes name device and device-type
        /// operations. Their order carries no meaning, because every member is an independent
        /// constant, so new codes can go anywhere without changing existing values.
        /// </summary>
        public const string ADD_DEVICE_FAILED = "ADD_DEVICE_FAILED";
        public const string COPY_DEVICE_FAILED = "COPY_DEVICE_FAILED";
        public const string REPLACE_DEVICE_FAILED = "REPLACE_DEVICE_FAILED";
        public const string APPLY_DEVICE_CONFIG_FAILED = "APPLY_DEVICE_CONFIG_FAILED";
        public const string MODIFY_DEVICE_MAC_GUID_FAILED = "MODIFY_DEVICE_MAC_GUID_FAILED";
        public const string ADD_DEVICE_TYPE_FAILED = "ADD_DEVICE_TYPE_FAILED";
        public const string CREATE_DEVICE_TEMPLATE_FAILED = "CREATE_DEVICE_TEMPLATE_FAILED";
        public const string DELETE_DEVICE_FAILED = "DELETE_DEVICE_FAILED";
        public const string DELETE_DEVICE_TYPE_FAILED = "DELETE_DEVICE_TYPE_FAILED";
        public const string DEVICE_MACADDRESS_ALREADY_EXISTS = "DEVICE_MACADDRESS_ALREADY_EXISTS";
        public const string DEVICE_NAME_ALREADY_EXISTS = "DEVICE_NAME_ALREADY_EXISTS";
        public const string DEVICE_SMBIOSGUID_ALREADY_EXISTS = "DEVICE_SMBIOSGUID_ALREADY_EXISTS";
        public const string DEVICE_TYPE_NAME_ALREADY_EXISTS = "DEVICE_TYPE_NAME_ALREADY_EXISTS";
        public const string DEVICE_TYPE_NOT_FOUND = "DEVICE_TYPE_NOT_FOUND";
        public const string EXISTING_DEVICES_WITH_DEVICE_TYPE = "EXISTING_DEVICES_WITH_DEVICE_TYPE";
        public const string EXPAND_DEVICE_ENVIRONMENT_VARIABLES_FAILED = "EXPAND_DEVICE_ENVIRONMENT_VARIABLES_FAILED";
        public const string REGISTER_DEVICE_CLIENT_ACTION_COMMAND_FAILED = "REGISTER_DEVICE_CLIENT_ACTION_COMMAND_FAILED";
        public const string GET_DEVICE_CLIENT_ACTION_COMMAND_FAILED = "GET_DEVICE_CLIENT_ACTION_COMMAND_FAILED";
        public const string GET_AVAILABLE_DEVICE_FAILED = "GET_AVAILABLE_DEVICE_FAILED";
        public const string GET_DEVICE_FAILED = "GET_DEVICE_FAILED";
        public const string GET_DEVICE_TYPE_ANALYSIS_FAILED = "GET_DEVICE_TYPE_ANALYSIS_FAILED";
        public const string GET_DEVICE_TYPE_FAILED = "GET_DEVICE_TYPE_FAILED";
        public const string GET_DEVICE_STATE_FAILED = "GET_DEVICE_STATE_FAILED";
        /// <summary>
        /// This code puts INVALID before the subject, while DEVICE_NOT_VALID further down puts
        /// NOT_VALID after it. Both spellings exist side by side, so any comparison must use the
        /// exact constant rather than a pattern built from one form.
        /// </summary>
        public const string INVALID_DEVICE_STATE = "INVALID_DEVICE_STATE";
        public const string EDIT_DEVICE_VARIABLE_NOT_ALLOWED = "EDIT_DEVICE_VARIABLE_NOT_ALLOWED";
        public const string LIST_DEVICE_TYPE_INFOS_FAILED = "LIST_DEVICE_TYPE_INFOS_FAILED";
        public const string LIST_DEVICE_INFOS_FAILED = "LIST_DEVICE_INFOS_FAILED";
        public const string LIST_AVAILABLE_DEVICES_FAILED = "LIST_AVAILABLE_DEVICES_FAILED";
        public const string LIST_SOFTWARE_COLLECTION_INFOS_FAILED = "LIST_SOFTWARE_COLLECTION_INFOS_FAILED";
        public const string LIST_STATUS_VIEWER_MESSAGES_FAILED = "LIST_STATUS_VIEWER_MESSAGES_FAILED";
        public const string SYNCHRONIZE_DEVICE_FAILED = "SYNCHRONIZE_DEVICE_FAILED";
        public const string UPDATE_DEVICE_FAILED = "UPDATE_DEVICE_FAILED";
        public const string UPDATE_DEVICE_SW_DEPL_STATES_FAILED = "UPDATE_DEVICE_SW_DEPL_STATES_FAILED";
        public const string UPDATE_DEVICE_TYPE_FAILED = "UPDATE_DEVICE_TYPE_FAILED";
        public const string DEVICE_NOT_FOUND = "DEVICE_NOT_FOUND";
        /// <summary>
        /// DEVICE_NOT_VALID and INVALID_DEVICE_STATE are separate values. Code matching one of them
        /// will not match the other.
        /// </summary>
        public const string DEVICE_NOT_VALID = "DEVICE_NOT_VALID";
        public const string DEVICE_TYPE_NOT_VALID = "DEVICE_TYPE_NOT_VALID";
        public const string CREATE_DEVICE_TYPE_TEMPLATE_FAILED = "CREATE_DEVICE_TYPE_TEMPLATE_FAILED";
        public const string GET_DEVICE_COUNT_FAILED = "GET_DEVICE_COUNT_FAILED";
        public const string GET_DEVICE_TYPE_COUNT_FAILED = "GET_DEVICE_TYPE_COUNT_FAILED";
        /// <summary>
        /// The three worker-thread-pool codes share a prefix pattern of START, STOP and GET
        /// followed by the same subject, and each value equals its identifier.
        /// </summary>
        public const string START_WORKER_THREAD_POOL_FAILED = "START_WORKER_THREAD_POOL_FAILED";
        public const string STOP_WORKER_THREAD_POOL_FAILED = "STOP_WORKER_THREAD_POOL_FAILED";
        public const string GET_WORKER_THREAD_POOL_STATE_FAILED = "GET_WORKER_THREAD_POOL_STATE_FAILED";
        public const string LIST_JOBS_FAILED = "LIST_JOBS_FAILED";
        public const string LIST_ARCHIVED_JOBS_FAILED = "LIST_ARCHIVED_JOBS_FAILED";
        public const string UPDATE_WINDOWS_UPDATE_STATES_FAILED = "UPDATE_WINDOWS_UPDATE_STATES_FAILED";
        /// <summary>
        /// Unlike its neighbours, this code has no FAILED ending. Its value still equals its
        /// identifier, so it must be referred to as written, without the suffix.
        /// </summary>
        public const string GET_WINDOWS_UPDATE_COMPLIANCE_INFO = "GET_WINDOWS_UPDATE_COMPLIANCE_INFO";
        public const string GET_WINDOWS_UPDATE_SUMMARY_STATE_FAILED = "GET_WINDOWS_UPDATE_SUMMARY_STATE_FAILED";
        /// <summary>
        /// The identifier ends in COMPLIANCE_DATA_FAILED, but the value ends in
        /// COMPLIANCE_STATE_FAILED. Text produced with nameof on this member therefore differs from
        /// the constant's value, so compare against the constant itself rather than a string built
        /// from the identifier.
        /// </summary>
        public const string GET_WINDOWS_UPDATE_COMPLIANCE_DATA_FAILED = "GET_WINDOWS_UPDATE_COMPLIANCE_STATE_FAILED";
        /// <summary>
        /// The identifier ends in SCAN_DATA_FAILED, but the value ends in SCAN_STATE_FAILED, so
        /// here too nameof and the value disagree. A search for the value text will not find this
        /// identifier by name.
        /// </summary>
        public const string GET_WINDOWS_UPDATE_SCAN_DATA_FAILED = "GET_WINDOWS_UPDATE_SCAN_STATE_FAILED";
        public const string LIST_WINDOWS_UPDATE_DATA_ITEMS_FAILED = "LIST_WINDOWS_UPDATE_DATA_ITEMS_FAILED";
        /// <summary>
        /// The staging codes start here. Two of them describe states rather than failed operations,
        /// INVALID_STAGING_STATE and STAGING_STATE_TRANSITION_NOT_DEFINED. The rest use the FAILED
        /// ending.
        /// </summary>
        public const string STAGING_STATE_TRANSITION_NOT_DEFINED = "STAGING_STATE_TRANSITION_NOT_DEFINED";
        public const string INVALID_STAGING_STATE = "INVALID_STAGING_STATE";
        public const string SET_STAGING_STATE_FAILED = "SET_STAGING_STATE_FAILED";
        public const string STAGE_DEVICES_FAILED = "STAGE_DEVICES_FAILED";
        public const string CONFIRM_STAGING_STATE_FAILED = "CONFIRM_STAGING_STATE_FAILED";
        public const string GET_STAGING_STATE_FAILED = "GET_STAGING_STATE_FAILED";
        public const string LIST_STAGING_SEQUENCE_STATES_FAILED = "LIST_STAGING_SEQUENCE_STATES_FAILED";
        /// <summary>
        /// The device-action codes mix NOT_FOUND, NOT_ALLOWED, NOT_EDITABLE, ALREADY_EXISTS and
        /// FAILED endings. Each is a distinct value, so any code that maps them must list each one.
        /// </summary>
        public const string DEVICE_ACTION_NOT_FOUND = "DEVICE_ACTION_NOT_FOUND";
        public const string INVALID_DEVICE_ACTION_CONTEXT = "INVALID_DEVICE_ACTION_CONTEXT";
        public const string PREPARE_EXECUTE_DEVICE_ACTION_FAILED = "PREPARE_EXECUTE_DEVICE_ACTION_FAILED";
        public const string START_DEVICE_ACTION_FAILED = "START_DEVICE_ACTION_FAILED";
        public const string EXEC_DEVICE_ACTION_FAILED = "EXEC_DEVICE_ACTION_FAILED";
        public const string DEVICE_ACTION_RESULT_NOT_FOUND = "DEVICE_ACTION_RESULT_NOT_FOUND";
        public const string GET_DEVICE_ACTION_RESULT_FAILED = "GET_DEVICE_ACTION_RESULT_FAILED";
        public const string CREATE_INITIAL_DEVICE_ACTIONS_FAILED = "CREATE_INITIAL_DEVICE_ACTIONS_FAILED";
        public const string ADDING_BUILTIN_DEVICE_ACTION_NOT_ALLOWED = "ADDING_BUILTIN_DEVICE_ACTION_NOT_ALLOWED";
        public const string REMOVING_BUILTIN_DEVICE_ACTION_NOT_ALLOWED = "REMOVING_BUILTIN_DEVICE_ACTION_NOT_ALLOWED";
        public const string DEVICE_ACTION_NAME_ALREADY_EXISTS = "DEVICE_ACTION_NAME_ALREADY_EXISTS";
        public const string BUILTIN_DEVICE_ACTION_NOT_EDITABLE = "BUILTIN_DEVICE_ACTION_NOT_EDITABLE";
        public const string GET_DEVICE_ACTION_FAILED = "GET_DEVICE_ACTION_FAILED";
        /// <summary>
        /// The identifier and the value share the spelling ASSINGMENT. A text search for ASSIGNMENT
        /// will not find this code, although it will find the SOFTWARE_ASSIGNMENT constants next to
        /// it.
        /// </summary>
        public const string LIST_INCOMPLETE_SOFTWARE_ASSINGMENT_STATES_FAILED = "LIST_INCOMPLETE_SOFTWARE_ASSINGMENT_STATES_FAILED";
        public const string SOFTWARE_ASSIGNMENT_STATE_NOT_FOUND = "SOFTWARE_ASSIGNMENT_STATE_NOT_FOUND";
        public const string DELETE_SOFTWARE_ASSIGNMENT_STATE_FAILED = "DELETE_SOFTWARE_ASSIGNMENT_STATE_FAILED";
        public const string RESET_SOFTWARE_ASSIGNMENT_STATE_FAILED = "RESET_SOFTWARE_ASSIGNMENT_STATE_FAILED";
        public const string GET_SOFTWARE_STATE_FAILED = "GET_SOFTWARE_STATE_FAILED";
        public const string LIST_SOFTWARE_DEPLOYMENT_STATES_FAILED = "LIST_SOFTWARE_DEPLOYMENT_STATES_FAILED";
        public const string LIST_USER_DEVICE_RELATIONS_FAILED = "LIST_USER_DEVICE_RELATIONS_FAILED";
        public const string UPDATE_SOFTWARE_COLLECTIONS_FAILED = "UPDATE_SOFTWARE_COLLECTIONS_FAILED";
        public const string LIST_SOFTWARE_DEPLOYMENT_DT_STATES_FAILED = "LIST_SOFTWARE_DEPLOYMENT_DT_STATES_FAILED";
        /// <summary>
        /// The software-collection-type run follows the same shape as the device-type codes:
        /// NOT_VALID, ALREADY_EXISTS, NOT_FOUND, then ADD, UPDATE, DELETE, GET and LIST with
        /// FAILED.
        /// </summary>
        public const string SOFTWARE_COLLECTION_TYPE_NOT_VALID = "SOFTWARE_COLLECTION_TYPE_NOT_VALID";
        public const string SOFTWARE_COLLECTION_TYPE_ALREADY_EXISTS = "SOFTWARE_COLLECTION_TYPE_ALREADY_EXISTS";
        public const string ADD_SOFTWARE_COLLECTION_TYPE_FAILED = "ADD_SOFTWARE_COLLECTION_TYPE_FAILED";
        public const string UPDATE_SOFTWARE_COLLECTION_TYPE_FAILED = "UPDATE_SOFTWARE_COLLECTION_TYPE_FAILED";
        public const string DELETE_SOFTWARE_COLLECTION_TYPE_FAILED = "DELETE_SOFTWARE_COLLECTION_TYPE_FAILED";
        public const string SOFTWARE_COLLECTION_TYPE_NOT_FOUND = "SOFTWARE_COLLECTION_TYPE_NOT_FOUND";
        public const string GET_SOFTWARE_COLLECTION_TYPE_FAILED = "GET_SOFTWARE_COLLECTION_TYPE_FAILED";
        public const string LIST_SOFTWARE_COLLECTION_TYPES_FAILED = "LIST_SOFTWARE_COLLECTION_TYPES_FAILED";
        /// <summary>
        /// The import codes, together with CREATE_XLSX_FILE_FAILED, form a run whose values all
        /// equal their identifiers.
        /// </summary>
        public const string CREATE_XLSX_FILE_FAILED = "CREATE_XLSX_FILE_FAILED";
        public const string PUBLISH_IMPORT_DEVICE_TEMPLATE_FAILED = "PUBLISH_IMPORT_DEVICE_TEMPLATE_FAILED";
        public const string SAVE_IMPORT_DEVICE_FILE_FAILED = "SAVE_IMPORT_DEVICE_FILE_FAILED";
        public const string READ_IMPORT_DEVICE_FILE_FAILED = "READ_IMPORT_DEVICE_FILE_FAILED";
        public const string IMPORT_DEVICES_FAILED = "IMPORT_DEVICES_FAILED";
        public const string GET_IMPORT_DEVICE_HANDLE_FAILED = "GET_IMPORT_DEVICE_HANDLE_FAILED";
        /// <summary>
        /// The identifier and the value share the spelling CONSTRATINT. A search for CONSTRAINT
        /// will not find this code.
        /// </summary>
        public const string GET_PROFILE_CONSTRATINT_FAILED = "GET_PROFILE_CONSTRATINT_FAILED";
        public const string LIST_PROFILE_CONDITION_VALUES_FAILED = "LIST_PROFILE_CONDITION_VALUES_FAILED";
        public const string GET_ACCESS_CONTROL_DATA_FAILED = "GET_ACCESS_CONTROL_DATA_FAILED";
        public const string LIST_PROFILE_DEVICE_ACCESS_ITEMS_FAILED = "LIST_PROFILE_DEVICE_ACCESS_ITEMS_FAILED";
        public const string LIST_PROFILE_USER_ACCESS_ITEMS_FAILED = "LIST_PROFILE_USER_ACCESS_ITEMS_FAILED";
        public const string LIST_PROFILE_DEVICE_TYPE_ACCESS_ITEMS_FAILED = "LIST_PROFILE_DEVICE_TYPE_ACCESS_ITEMS_FAILED";
        public const string LIST_PROFILE_SOFTWARE_COLLECTION_TYPE_ACCESS_ITEMS_FAILED = "LIST_PROFILE_SOFTWARE_COLLECTION_TYPE_ACCESS_ITEMS_FAILED";
        /// <summary>
        /// The four CHECK codes are parallel, except that the software-collection-type one has no
        /// CONTEXT in its name or value.
        /// </summary>
        public const string CHECK_DEVICE_CONTEXT_FAILED = "CHECK_DEVICE_CONTEXT_FAILED";
        public const string CHECK_USER_CONTEXT_FAILED = "CHECK_USER_CONTEXT_FAILED";
        public const string CHECK_DEVICE_TYPE_CONTEXT_FAILED = "CHECK_DEVICE_TYPE_CONTEXT_FAILED";
        public const string CHECK_SOFTWARE_COLLECTION_TYPE_FAILED = "CHECK_SOFTWARE_COLLECTION_TYPE_FAILED";
        /// <summary>
        /// The identifier has an underscore between DEVICE and IDS, but the value reads DEVICEIDS
        /// with none. nameof on this member therefore does not yield its value.
        /// </summary>
        public const string LIST_PERMITTED_DEVICE_IDS_FAILED = "LIST_PERMITTED_DEVICEIDS_FAILED";
        /// <summary>
        /// The device-group, user-group and software-collection-group runs each cover NOT_FOUND,
        /// NOT_VALID, NAME_ALREADY_EXISTS, the add, update, get, list and delete failures, and an
        /// EXISTING_PROFILES_WITH code. The order differs from run to run, but the value for every
        /// member equals its identifier.
        /// </summary>
        public const string LIST_DEVICE_GROUP_INFOS_FAILED = "LIST_DEVICE_GROUP_INFOS_FAILED";
        public const string DEVICE_GROUP_NOT_FOUND = "DEVICE_GROUP_NOT_FOUND";
        public const string GET_DEVICE_GROUP_FAILED = "GET_DEVICE_GROUP_FAILED";
        public const string DEVICE_GROUP_NOT_VALID = "DEVICE_GROUP_NOT_VALID";
        public const string DEVICE_GROUP_NAME_ALREADY_EXISTS = "DEVICE_GROUP_NAME_ALREADY_EXISTS";
        public const string ADD_DEVICE_GROUP_FAILED = "ADD_DEVICE_GROUP_FAILED";
        public const string UPDATE_DEVICE_GROUP_FAILED = "UPDATE_DEVICE_GROUP_FAILED";
        public const string EXISTING_PROFILES_WITH_DEVICE_GROUP = "EXISTING_PROFILES_WITH_DEVICE_GROUP";
        public const string DELETE_DEVICE_GROUP_FAILED = "DELETE_DEVICE_GROUP_FAILED";
        /// <summary>
        /// The user-group run uses LIST_USER_GROUPS_FAILED without INFOS, unlike the device-group
        /// and software-collection-group list codes. Each name must be matched exactly.
        /// </summary>
        public const string LIST_USER_GROUPS_FAILED = "LIST_USER_GROUPS_FAILED";
        public const string GET_USER_GROUP_FAILED = "GET_USER_GROUP_FAILED";
        public const string ADD_USER_GROUP_FAILED = "ADD_USER_GROUP_FAILED";
        public const string UPDATE_USER_GROUP_FAILED = "UPDATE_USER_GROUP_FAILED";
        public const string DELETE_USER_GROUP_FAILED = "DELETE_USER_GROUP_FAILED";
        public const string EXISTING_PROFILES_WITH_USER_GROUP = "EXISTING_PROFILES_WITH_USER_GROUP";
        public const string USER_GROUP_NOT_FOUND = "USER_GROUP_NOT_FOUND";
        public const string USER_GROUP_NOT_VALID = "USER_GROUP_NOT_VALID";
        public const string USER_GROUP_NAME_ALREADY_EXISTS = "USER_GROUP_NAME_ALREADY_EXISTS";
        public const string LIST_SOFTWARE_COLLECTION_GROUP_INFOS_FAILED = "LIST_SOFTWARE_COLLECTION_GROUP_INFOS_FAILED";
        public const string SOFTWARE_COLLECTION_GROUP_NOT_FOUND = "SOFTWARE_COLLECTION_GROUP_NOT_FOUND";
        public const string GET_SOFTWARE_COLLECTION_GROUP_FAILED = "GET_SOFTWARE_COLLECTION_GROUP_FAILED";
        public const string SOFTWARE_COLLECTION_GROUP_NOT_VALID = "SOFTWARE_COLLECTION_GROUP_NOT_VALID";
        public const string SOFTWARE_COLLECTION_GROUP_NAME_ALREADY_EXISTS = "SOFTWARE_COLLECTION_GROUP_NAME_ALREADY_EXISTS";
        public const string ADD_SOFTWARE_COLLECTION_GROUP_FAILED = "ADD_SOFTWARE_COLLECTION_GROUP_FAILED";
        public const string UPDATE_SOFTWARE_COLLECTION_GROUP_FAILED = "UPDATE_SOFTWARE_COLLECTION_GROUP_FAILED";
        public const string EXISTING_PROFILES_WITH_SOFTWARE_COLLECTION_GROUP = "EXISTING_PROFILES_WITH_SOFTWARE_COLLECTION_GROUP";
        public const string DELETE_SOFTWARE_COLLECTION_GROUP_FAILED = "DELETE_SOFTWARE_COLLECTION_GROUP_FAILED";
        /// <summary>
        /// Role codes use NOT_VALID for adding a builtin role but NOT_ALLOWED for updating or
        /// deleting one. The three builtin-role codes are separate values, so each must be handled
        /// by name.
        /// </summary>
        public const string LIST_PERMISSIONS_FAILED = "LIST_PERMISSIONS_FAILED";
        public const string PERMISSION_NOT_FOUND = "PERMISSION_NOT_FOUND";
        public const string LIST_ROLE_INFOS_FAILED = "LIST_ROLE_INFOS_FAILED";
        public const string ROLE_NOT_FOUND = "ROLE_NOT_FOUND";
        public const string GET_ROLE_FAILED = "GET_ROLE_FAILED";
        public const string ROLE_NOT_VALID = "ROLE_NOT_VALID";
        public const string ADD_BUILTIN_ROLE_NOT_VALID = "ADD_BUILTIN_ROLE_NOT_VALID";
        public const string ROLE_NAME_ALREADY_EXISTS = "ROLE_NAME_ALREADY_EXISTS";
        public const string ADD_ROLE_FAILED = "ADD_ROLE_FAILED";
        public const string UPDATE_BUILTIN_ROLE_NOT_ALLOWED = "UPDATE_BUILTIN_ROLE_NOT_ALLOWED";
        public const string UPDATE_ROLE_FAILED = "UPDATE_ROLE_FAILED";
        public const string DELETE_BUILTIN_ROLE_NOT_ALLOWED = "DELETE_BUILTIN_ROLE_NOT_ALLOWED";
        public const string EXISTING_PROFILES_WITH_ROLE = "EXISTING_PROFILES_WITH_ROLE";
        public const string DELETE_ROLE_FAILED = "DELETE_ROLE_FAILED";
        /// <summary>
        /// The profile run mirrors the role run, with separate builtin add, update and delete
        /// codes. GET_AUTHORIZED_PROFILE_COLLECTION_FAILED is the one code without a role
        /// counterpart.
        /// </summary>
        public const string LIST_PROFILES_FAILED = "LIST_PROFILES_FAILED";
        public const string GET_AUTHORIZED_PROFILE_COLLECTION_FAILED = "GET_AUTHORIZED_PROFILE_COLLECTION_FAILED";
        public const string PROFILE_NOT_FOUND = "PROFILE_NOT_FOUND";
        public const string GET_PROFILE_FAILED = "GET_PROFILE_FAILED";
        public const string PROFILE_NOT_VALID = "PROFILE_NOT_VALID";
        public const string ADD_BUILTIN_PROFILE_NOT_VALID = "ADD_BUILTIN_PROFILE_NOT_VALID";
        public const string PROFILE_NAME_ALREADY_EXISTS = "PROFILE_NAME_ALREADY_EXISTS";
        public const string ADD_PROFILE_FAILED = "ADD_PROFILE_FAILED";
        public const string UPDATE_BUILTIN_PROFILE_NOT_ALLOWED = "UPDATE_BUILTIN_PROFILE_NOT_ALLOWED";
        public const string UPDATE_PROFILE_FAILED = "UPDATE_PROFILE_FAILED";
        public const string DELETE_BUILTIN_PROFILE_NOT_ALLOWED = "DELETE_BUILTIN_PROFILE_NOT_ALLOWED";
        public const string DELETE_PROFILE_FAILED = "DELETE_PROFILE_FAILED";
        /// <summary>
        /// These four codes carry no FAILED ending. WEB_CONFIGURATION_EXCEPTION is the only value
        /// in the class ending in EXCEPTION.
        /// </summary>
        public const string SERVICE_NOT_AVAILABLE = "SERVICE_NOT_AVAILABLE";
        public const string INCOMPATIBLE_SERVICE_VERSION = "INCOMPATIBLE_SERVICE_VERSION";
        public const string UNAUTHENTICATED_IDENTITY = "UNAUTHENTICATED_IDENTITY";
        public const string WEB_CONFIGURATION_EXCEPTION = "WEB_CONFIGURATION_EXCEPTION";
        /// <summary>
        /// The user codes close the class. Each value equals its identifier, and they follow the
        /// LIST, GET, GET_COUNT and UPDATE pattern used for devices and device types.
        /// </summary>
        public const string LIST_USERS_FAILED = "LIST_USERS_FAILED";
        public const string LIST_PRIMARY_USERS_FAILED = "LIST_PRIMARY_USERS_FAILED";
        public const string LIST_USER_INFOS_FAILED = "LIST_USER_INFOS_FAILED";
        public const string GET_USER_FAILED = "GET_USER_FAILED";
        public const string GET_USER_COUNT_FAILED = "GET_USER_COUNT_FAILED";
        public const string UPDATE_USER_FAILED = "UPDATE_USER_FAILED";
    }
}
