/*
 * Holds a flat set of public string constants in a static class with no state, methods or
 * instances, where each value is spelled exactly like its identifier: NameExpressions.DEVICE_NAME
 * yields "DEVICE_NAME". Callers only read the fields. Because they are const, the C# compiler
 * copies each value into every assembly that references it, so a changed value reaches those
 * assemblies only after they are rebuilt. Being compile-time constants, the fields can also serve
 * as switch case labels and as attribute arguments.
 */
namespace Velvenor.ZenveVik.Management.Lang
{
    /// <summary>
    /// Declared static, so it cannot be instantiated or inherited, and its members are reached only
    /// through the type name.
    /// </summary>
    public static class NameExpressions
    {
        /// <summary>
        /// Code that compares a string with a literal such as "ACTION_NAME" depends on the value,
        /// not on the field name. If a field is renamed, its value stays the same unless it is also
        /// edited, and the two then no longer match.
        /// </summary>
        public const string ACTION_NAME = "ACTION_NAME";
        public const string ACTION_OUTPUT = "ACTION_OUTPUT";
        /// <summary>
        /// C# string equality with == is ordinal and exact, so "ADGROUP" never equals "ADGROUPSID",
        /// and a differently cased input such as "AdGroup" matches neither.
        /// </summary>
        public const string ADGROUP = "ADGROUP";
        public const string ADGROUPSID = "ADGROUPSID";
        public const string ADVANCED_VIEW = "ADVANCED_VIEW";
        public const string APPLICATION_MODEL_NAME = "APPLICATION_MODEL_NAME";
        public const string APPLICATION_NAME = "APPLICATION_NAME";
        public const string AUTO_REFRESH = "AUTO_REFRESH";
        public const string BUILTIN = "BUILTIN";
        public const string COLLECTION_ID = "COLLECTION_ID";
        public const string COLLECTION_NAME = "COLLECTION_NAME";
        public const string COLLECTION_TYPE = "COLLECTION_TYPE";
        public const string COMPLIANCE_VALUE_COMPANY = "COMPLIANCE_VALUE_COMPANY";
        public const string COMPLIANCE_VALUE_GLOBAL = "COMPLIANCE_VALUE_GLOBAL";
        public const string COMPONENT = "COMPONENT";
        public const string CONFIRMED_MANUALLY = "CONFIRMED_MANUALLY";
        public const string COPY_COLLECTION_MEMBERSHIPS = "COPY_COLLECTION_MEMBERSHIPS";
        public const string COPY_PRIMARY_USERS = "COPY_PRIMARY_USERS";
        public const string CREATION_TIME = "CREATION_TIME";
        public const string DATA_TYPE = "DATA_TYPE";
        public const string DATE_TIME = "DATE_TIME";
        public const string DEFAULT_VALUE = "DEFAULT_VALUE";
        public const string DELETION_STATE = "DELETION_STATE";
        public const string DEPLOYMENT_ACTION = "DEPLOYMENT_ACTION";
        public const string DEPLOYMENT_INTENT = "DEPLOYMENT_INTENT";
        public const string DEPLOYMENT_TYPE_MODEL_NAME = "DEPLOYMENT_TYPE_MODEL_NAME";
        public const string DEPLOYMENT_TYPE_NAME = "DEPLOYMENT_TYPE_NAME";
        public const string DESCRIPTION = "DESCRIPTION";
        public const string DEVICE_ACTION_COMMAND = "DEVICE_ACTION_COMMAND";
        public const string DEVICE_ACTION_CONTEXT = "DEVICE_ACTION_CONTEXT";
        public const string DEVICE_ACTION_GROUP_NAME = "DEVICE_ACTION_GROUP_NAME";
        public const string DEVICE_ACTION_TIMEOUT = "DEVICE_ACTION_TIMEOUT";
        public const string DEVICE_ACTION_TYPE = "DEVICE_ACTION_TYPE";
        public const string DEVICE_ALLOCATION_STATE = "DEVICE_ALLOCATION_STATE";
        public const string DEVICE_EVENT_COMMAND = "DEVICE_EVENT_COMMAND";
        public const string DEVICE_EVENT_EXECUTION_TIME = "DEVICE_EVENT_EXECUTION_TIME";
        public const string DEVICE_GROUP = "DEVICE_GROUP";
        public const string DEVICE_LAST_STATE = "DEVICE_LAST_STATE";
        public const string DEVICE_NAME = "DEVICE_NAME";
        public const string DEVICE_NAME_VALIDATION_PATTERN = "DEVICE_NAME_VALIDATION_PATTERN";
        public const string DEVICE_STATE = "DEVICE_STATE";
        public const string DEVICE_TO_REPLACE_NAME = "DEVICE_TO_REPLACE_NAME";
        public const string DEVICE_TYPE = "DEVICE_TYPE";
        public const string DEVICE_VARIABLES = "DEVICE_VARIABLES";
        /// <summary>
        /// DEVICE_TYPE_ID follows DEVICE_VARIABLES, so the listing is not strictly alphabetical.
        /// Field order has no effect on a const's value or on how it is read, so new entries can go
        /// anywhere in the class.
        /// </summary>
        public const string DEVICE_TYPE_ID = "DEVICE_TYPE_ID";
        public const string DOMAIN_NAME = "DOMAIN_NAME";
        public const string EDITABLE = "EDITABLE";
        public const string SHOWINGRID = "SHOWINGRID";
        public const string ENFORCEMENT_STATE = "ENFORCEMENT_STATE";
        public const string ENUM_DATA_TYPE = "ENUM_DATA_TYPE";
        public const string ENUM_VALUES = "ENUM_VALUES";
        public const string ERROR_ARGUMENT = "ERROR_ARGUMENT";
        public const string ERROR_MESSAGE = "ERROR_MESSAGE";
        public const string ERROR_MESSAGES = "ERROR_MESSAGES";
        public const string EXECUTION_TIME = "EXECUTION_TIME";
        public const string EXIT_CODE = "EXIT_CODE";
        public const string EXIT_CODE_TYPE = "EXIT_CODE_TYPE";
        public const string EXIT_TIME = "EXIT_TIME";
        public const string GROUP_NAME = "GROUP_NAME";
        /// <summary>
        /// ID is a whole value, not a prefix rule, so RECORD_ID, RESOURCE_ID, COLLECTION_ID and the
        /// other *_ID keys are separate strings, and an equality check against ID matches none of
        /// them.
        /// </summary>
        public const string ID = "ID";
        public const string IMPORT_DEVICE_ACTION = "IMPORT_DEVICE_ACTION";
        public const string IMPORT_NEW_DEVICES = "IMPORT_NEW_DEVICES";
        public const string IMPORT_EXISTING_DEVICES = "IMPORT_EXISTING_DEVICES";
        public const string STAGE_AFTER_CREATION = "STAGE_AFTER_CREATION";
        public const string IMPORT_AVAILABLE_DEVICES = "IMPORT_AVAILABLE_DEVICES";
        public const string INSTALL_RESOURCE_ALLOCATION_STATE = "INSTALL_RESOURCE_ALLOCATION_STATE";
        public const string INTERFACE_VERSION = "INTERFACE_VERSION";
        public const string IS_DEVICE_COLECTION = "IS_DEVICE_COLECTION";
        public const string IS_USER_COLLECTION = "IS_USER_COLLECTION";
        public const string KEEP_DEVICE_NAME = "KEEP_DEVICE_NAME";
        public const string LAST_STATE_TIME = "LAST_STATE_TIME";
        /// <summary>
        /// The four LICENSE_ keys and the two NUMBER_OF_LICENSED_ keys after them are independent
        /// strings. Nothing in this class links them beyond the shared prefix, so each must be
        /// referenced on its own.
        /// </summary>
        public const string LICENSE_CUSTOMER = "LICENSE_CUSTOMER";
        public const string LICENSE_EDITION = "LICENSE_EDITION";
        public const string LICENSE_START = "LICENSE_START";
        public const string LICENSE_END = "LICENSE_END";
        public const string NUMBER_OF_LICENSED_DEVICES = "NUMBER_OF_LICENSED_DEVICES";
        public const string NUMBER_OF_LICENSED_DEVICE_TYPES = "NUMBER_OF_LICENSED_DEVICE_TYPES";
        public const string MAC_ADDRESS = "MAC_ADDRESS";
        public const string MANAGED_DEVICE_COUNT = "MANAGED_DEVICE_COUNT";
        public const string MANAGED_USER_COUNT = "MANAGED_USER_COUNT";
        public const string MEMBER_TYPE = "MEMBER_TYPE";
        public const string MESSAGE = "MESSAGE";
        public const string MESSAGE_ID = "MESSAGE_ID";
        public const string MESSAGE_TYPE = "MESSAGE_TYPE";
        public const string NAME = "NAME";
        public const string NUMBER = "NUMBER";
        /// <summary>
        /// These four keys differ only after "NUMBER_OF_DEVICES_". A StartsWith test on that prefix
        /// matches all four, while NUMBER_OF_WORKING_THREADS and the NUMBER_OF_LICENSED_ keys fall
        /// outside it.
        /// </summary>
        public const string NUMBER_OF_DEVICES_APP_ERRORS = "NUMBER_OF_DEVICES_APP_ERRORS";
        public const string NUMBER_OF_DEVICES_NOT_SYNC = "NUMBER_OF_DEVICES_NOT_SYNC";
        public const string NUMBER_OF_DEVICES_STAGING_ERRORS = "NUMBER_OF_DEVICES_STAGING_ERRORS";
        public const string NUMBER_OF_DEVICES_STAGING_IN_PROGRESS = "NUMBER_OF_DEVICES_STAGING_IN_PROGRESS";
        public const string NUMBER_OF_WORKING_THREADS = "NUMBER_OF_WORKING_THREADS";
        public const string OU_PATH = "OU_PATH";
        public const string PATTERN = "PATTERN";
        public const string ATTRIBUTE = "ATTRIBUTE";
        public const string PROFILE_NAME = "PROFILE_NAME";
        public const string PROGRAM_DEVICE_CREATED = "PROGRAM_DEVICE_CREATED";
        public const string PROGRAM_DEVICE_DELETED = "PROGRAM_DEVICE_DELETED";
        public const string PROGRAM_DEVICE_MODIFIED = "PROGRAM_DEVICE_MODIFIED";
        public const string PROGRAM_DEVICE_STAGED = "PROGRAM_DEVICE_STAGED";
        public const string READY_TO_STAGE_TIME = "READY_TO_STAGE_TIME";
        public const string RECORD_ID = "RECORD_ID";
        public const string REF_COUNT = "REF_COUNT";
        public const string REFRESH_TIME = "REFRESH_TIME";
        public const string REGEX_INSTALL_COLLECTION = "REGEX_INSTALL_COLLECTION";
        public const string REGEX_UNINSTALL_COLLECTION = "REGEX_UNINSTALL_COLLECTION";
        public const string RESOURCE_ID = "RESOURCE_ID";
        public const string RESOURCE_NAME = "RESOURCE_NAME";
        public const string REQUIRED = "REQUIRED";
        public const string REQUIREMENTS_NOT_MET = "REQUIREMENTS_NOT_MET";
        public const string ROLE_NAME = "ROLE_NAME";
        public const string SCCM_SERVER_NAME = "SCCM_SERVER_NAME";
        public const string SCCM_SITE_CODE = "SCCM_SITE_CODE";
        public const string SCCM_SITE_NAME = "SCCM_SITE_NAME";
        public const string SEARCH_STRING = "SEARCH_STRING";
        public const string SEVERITY = "SEVERITY";
        public const string SITE_CODE = "SITE_CODE";
        public const string SMBIOS_GUID = "SMBIOS_GUID";
        public const string SOFTWARE_DEPLOYMENT_STATE = "SOFTWARE_DEPLOYMENT_STATE";
        public const string SOFTWARE_KEY_DISPLAY_NAME = "SOFTWARE_KEY_DISPLAY_NAME";
        public const string SOFTWARE_LABEL = "SOFTWARE_LABEL";
        public const string SOFTWARE_STATE = "SOFTWARE_STATE";
        public const string SORT_ORDER = "SORT_ORDER";
        public const string SQL_DATABASE_NAME = "SQL_DATABASE_NAME";
        public const string SQL_SERVER_NAME = "SQL_SERVER_NAME";
        public const string STAGE_AFTER_OPERATION = "STAGE_AFTER_OPERATION";
        public const string STAGING_COLLECTION_ID = "STAGING_COLLECTION_ID";
        public const string STAGING_DOUBLE_ACKNOWLEDGE = "STAGING_DOUBLE_ACKNOWLEDGE";
        /// <summary>
        /// STAGING_LIMIT_WARNING is STAGING_LIMIT plus "_WARNING", so StartsWith(STAGING_LIMIT) is
        /// true for both values, and only an exact comparison separates the limit from its warning.
        /// </summary>
        public const string STAGING_LIMIT = "STAGING_LIMIT";
        public const string STAGING_LIMIT_WARNING = "STAGING_LIMIT_WARNING";
        public const string STAGING_STATE = "STAGING_STATE";
        public const string START_TIME = "START_TIME";
        public const string STATE = "STATE";
        public const string STATE_WORKER_THREAD_POOL = "STATE_WORKER_THREAD_POOL";
        public const string STATUS_MESSAGE = "STATUS_MESSAGE";
        public const string STATUS_MESSAGE_ID = "STATUS_MESSAGE_ID";
        public const string STRING_FORMAT = "STRING_FORMAT";
        /// <summary>
        /// The same pairing holds for both SWASSIGNMENT limits. For example,
        /// "SWASSIGNMENT_USERLIMIT_WARNING" begins with "SWASSIGNMENT_USERLIMIT", so a prefix match
        /// on either limit constant also hits its _WARNING partner.
        /// </summary>
        public const string SWASSIGNMENT_DEVICELIMIT = "SWASSIGNMENT_DEVICELIMIT";
        public const string SWASSIGNMENT_DEVICELIMIT_WARNING = "SWASSIGNMENT_DEVICELIMIT_WARNING";
        public const string SWASSIGNMENT_USERLIMIT = "SWASSIGNMENT_USERLIMIT";
        public const string SWASSIGNMENT_USERLIMIT_WARNING = "SWASSIGNMENT_USERLIMIT_WARNING";
        public const string TARGET_DEVICE_NAME = "TARGET_DEVICE_NAME";
        public const string TASK_SEQUENCE_ID = "TASK_SEQUENCE_ID";
        public const string TASK_SEQUENCE_NAME = "TASK_SEQUENCE_NAME";
        public const string TOTAL_DEVICE_COUNT = "TOTAL_DEVICE_COUNT";
        public const string TOTAL_USER_COUNT = "TOTAL_USER_COUNT";
        public const string TYPE = "TYPE";
        public const string UNIQUE_USER_NAME = "UNIQUE_USER_NAME";
        public const string USER_NAME = "USER_NAME";
        public const string VALIDATION_PATTERN = "VALIDATION_PATTERN";
        public const string VALUE_DISPLAY_NAME = "VALUE_DISPLAY_NAME";
        public const string VALUE_NAME = "VALUE_NAME";
        public const string VARIABLE_DISPLAY_NAME = "VARIABLE_DISPLAY_NAME";
        public const string VARIABLE_NAME = "VARIABLE_NAME";
        /// <summary>
        /// An EndsWith test on VERSION matches five keys in this class: VERSION, SERVICE_VERSION,
        /// WEB_APPLICATION_VERSION, INTERFACE_VERSION and LAST_WUA_VERSION. Only an exact
        /// comparison selects this one alone.
        /// </summary>
        public const string VERSION = "VERSION";
        public const string SERVICE_VERSION = "SERVICE_VERSION";
        public const string WEB_APPLICATION_VERSION = "WEB_APPLICATION_VERSION";
        public const string WINDOWS_UPDATE_STATE = "WINDOWS_UPDATE_STATE";
        public const string LAST_SCAN_TIME = "LAST_SCAN_TIME";
        public const string LAST_WUA_VERSION = "LAST_WUA_VERSION";
        public const string VENDOR = "VENDOR";
        public const string ARTICLE_ID = "ARTICLE_ID";
        public const string BULLETIN_ID = "BULLETIN_ID";
        public const string INFO_LINK = "INFO_LINK";
        public const string CLASSIFICATION = "CLASSIFICATION";
        public const string DATE_RELEASED_OR_REVISED = "DATE_RELEASED_OR_REVISED";
        public const string ERROR_CODE = "ERROR_CODE";
        public const string LAST_SCAN_STATE = "LAST_SCAN_STATE";
        public const string UPDATE_GROUP_MEMBERSHIPS = "UPDATE_GROUP_MEMBERSHIPS";
        public const string IMPORT_DEVICE_TYPE = "IMPORT_DEVICE_TYPE";
        /// <summary>
        /// MAC_ADDRESSES begins with the value of MAC_ADDRESS, so
        /// "MAC_ADDRESSES".StartsWith(MAC_ADDRESS) is true, while exact equality keeps the singular
        /// and plural keys apart.
        /// </summary>
        public const string MAC_ADDRESSES = "MAC_ADDRESSES";
        public const string PRIMARY_DEVICES = "PRIMARY_DEVICES";
        /// <summary>
        /// A new key needs only another const line here. The class keeps no list, array or count of
        /// its fields that would also have to change.
        /// </summary>
        public const string WINDOWS_UPDATE_COMPANY_COMPLIANCE = "WINDOWS_UPDATE_COMPANY_COMPLIANCE";

    }
}
