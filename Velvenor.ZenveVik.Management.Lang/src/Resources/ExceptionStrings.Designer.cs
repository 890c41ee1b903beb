namespace Velvenor.ZenveVik.Management.Lang.Resources {
    /// <summary>
    ///   Eine stark typisierte Ressourcenklasse zum Suchen von lokalisierten Zeichenfolgen usw.
    /// </summary>
    // Diese Klasse wurde von der StronglyTypedResourceBuilder automatisch generiert
    // -Klasse über ein Tool wie ResGen oder Visual Studio generiert.
    // Um einen Member hinzuzufügen oder zu entfernen, bearbeiten Sie die .ResX-Datei und führen dann ResGen
    // mit der /str-Option erneut aus, oder Sie erstellen Ihr VS-Projekt neu.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public partial class ExceptionStrings {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal ExceptionStrings() {
        }
        
        /// <summary>
        ///   Gibt die zwischengespeicherte ResourceManager-Instanz zurück, die von dieser Klasse verwendet wird.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Velvenor.ZenveVik.Management.Lang.Resources.ExceptionStrings", typeof(ExceptionStrings).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Überschreibt die CurrentUICulture-Eigenschaft des aktuellen Threads für alle
        ///   Ressourcenzuordnungen, die diese stark typisierte Ressourcenklasse verwenden.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Access denied. Authenticate against management or device endpoint. ähnelt.
        /// </summary>
        public static string ACCESS_DENIED {
            get {
                return ResourceManager.GetString("ACCESS_DENIED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Failed to add available devices! ähnelt.
        /// </summary>
        public static string ADD_AVAILABLE_DEVICES_FAILED {
            get {
                return ResourceManager.GetString("ADD_AVAILABLE_DEVICES_FAILED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die The profile is a built-in profile what might lead to limitations. ähnelt.
        /// </summary>
        public static string ADD_BUILTIN_PROFILE_NOT_VALID {
            get {
                return ResourceManager.GetString("ADD_BUILTIN_PROFILE_NOT_VALID", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die The role is a built-in role. It might lead to unwanted limitations. ähnelt.
        /// </summary>
        public static string ADD_BUILTIN_ROLE_NOT_VALID {
            get {
                return ResourceManager.GetString("ADD_BUILTIN_ROLE_NOT_VALID", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Failed to add device! ähnelt.
        /// </summary>
        public static string ADD_DEVICE_FAILED {
            get {
                return ResourceManager.GetString("ADD_DEVICE_FAILED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Failed to add device group! ähnelt.
        /// </summary>
        public static string ADD_DEVICE_GROUP_FAILED {
            get {
                return ResourceManager.GetString("ADD_DEVICE_GROUP_FAILED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Failed to add device type! ähnelt.
        /// </summary>
        public static string ADD_DEVICE_TYPE_FAILED {
            get {
                return ResourceManager.GetString("ADD_DEVICE_TYPE_FAILED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Failed to add profile! ähnelt.
        /// </summary>
        public static string ADD_PROFILE_FAILED {
            get {
                return ResourceManager.GetString("ADD_PROFILE_FAILED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Failed to add role! ähnelt.
        /// </summary>
        public static string ADD_ROLE_FAILED {
            get {
                return ResourceManager.GetString("ADD_ROLE_FAILED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Failed to add software collection group! ähnelt.
        /// </summary>
        public static string ADD_SOFTWARE_COLLECTION_GROUP_FAILED {
            get {
                return ResourceManager.GetString("ADD_SOFTWARE_COLLECTION_GROUP_FAILED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Failed to add software collection type! ähnelt.
        /// </summary>
        public static string ADD_SOFTWARE_COLLECTION_TYPE_FAILED {
            get {
                return ResourceManager.GetString("ADD_SOFTWARE_COLLECTION_TYPE_FAILED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Failed to add user group! ähnelt.
        /// </summary>
        public static string ADD_USER_GROUP_FAILED {
            get {
                return ResourceManager.GetString("ADD_USER_GROUP_FAILED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Adding built-in device actions is not allowed! ähnelt.
        /// </summary>
        public static string ADDING_BUILTIN_DEVICE_ACTION_NOT_ALLOWED {
            get {
                return ResourceManager.GetString("ADDING_BUILTIN_DEVICE_ACTION_NOT_ALLOWED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Failed to apply device configuration! ähnelt.
        /// </summary>
        public static string APPLY_DEVICE_CONFIG_FAILED {
            get {
                return ResourceManager.GetString("APPLY_DEVICE_CONFIG_FAILED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Available device with the id found in the database ähnelt.
        /// </summary>
        public static string AVAILABLE_DEVICE_NOT_FOUND {
            get {
                return ResourceManager.GetString("AVAILABLE_DEVICE_NOT_FOUND", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Built-in device action is not editable! ähnelt.
        /// </summary>
        public static string BUILTIN_DEVICE_ACTION_NOT_EDITABLE {
            get {
                return ResourceManager.GetString("BUILTIN_DEVICE_ACTION_NOT_EDITABLE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Failed to check device context data! ähnelt.
        /// </summary>
        public static string CHECK_DEVICE_CONTEXT_FAILED {
            get {
                return ResourceManager.GetString("CHECK_DEVICE_CONTEXT_FAILED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Failed to check device type context data! ähnelt.
        /// </summary>
        public static string CHECK_DEVICE_TYPE_CONTEXT_FAILED {
            get {
                return ResourceManager.GetString("CHECK_DEVICE_TYPE_CONTEXT_FAILED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Failed to check software collection type context data! ähnelt.
        /// </summary>
        public static string CHECK_SOFTWARE_COLLECTION_TYPE_FAILED {
            get {
                return ResourceManager.GetString("CHECK_SOFTWARE_COLLECTION_TYPE_FAILED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Failed to successfully communicate with the service! ähnelt.
        /// </summary>
        public static string COMMUNICATION_ERROR {
            get {
                return ResourceManager.GetString("COMMUNICATION_ERROR", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Failed to confirm staging state! ähnelt.
        /// </summary>
        public static string CONFIRM_STAGING_STATE_FAILED {
            get {
                return ResourceManager.GetString("CONFIRM_STAGING_STATE_FAILED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Failed to copy device! ähnelt.
        /// </summary>
        public static string COPY_DEVICE_FAILED {
            get {
                return ResourceManager.GetString("COPY_DEVICE_FAILED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Failed to create device template! ähnelt.
        /// </summary>
        public static string CREATE_DEVICE_TEMPLATE_FAILED {
            get {
                return ResourceManager.GetString("CREATE_DEVICE_TEMPLATE_FAILED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Failed to create device type template! ähnelt.
        /// </summary>
        public static string CREATE_DEVICE_TYPE_TEMPLATE_FAILED {
            get {
                return ResourceManager.GetString("CREATE_DEVICE_TYPE_TEMPLATE_FAILED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Failed to create initial device actions! ähnelt.
        /// </summary>
        public static string CREATE_INITIAL_DEVICE_ACTIONS_FAILED {
            get {
                return ResourceManager.GetString("CREATE_INITIAL_DEVICE_ACTIONS_FAILED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Failed to create xlsx file! ähnelt.
        /// </summary>
        public static string CREATE_XLSX_FILE_FAILED {
            get {
                return ResourceManager.GetString("CREATE_XLSX_FILE_FAILED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Deleting built-in profile is not allowed! ähnelt.
        /// </summary>
        public static string DELETE_BUILTIN_PROFILE_NOT_ALLOWED {
            get {
                return ResourceManager.GetString("DELETE_BUILTIN_PROFILE_NOT_ALLOWED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Deleting built-in role is not allowed! ähnelt.
        /// </summary>
        public static string DELETE_BUILTIN_ROLE_NOT_ALLOWED {
            get {
                return ResourceManager.GetString("DELETE_BUILTIN_ROLE_NOT_ALLOWED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Failed to delete device! ähnelt.
        /// </summary>
        public static string DELETE_DEVICE_FAILED {
            get {
                return ResourceManager.GetString("DELETE_DEVICE_FAILED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Failed to delete device group! ähnelt.
        /// </summary>
        public static string DELETE_DEVICE_GROUP_FAILED {
            get {
                return ResourceManager.GetString("DELETE_DEVICE_GROUP_FAILED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Failed to delete device type! ähnelt.
        /// </summary>
        public static string DELETE_DEVICE_TYPE_FAILED {
            get {
                return ResourceManager.GetString("DELETE_DEVICE_TYPE_FAILED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Failed to delete profile! ähnelt.
        /// </summary>
        public static string DELETE_PROFILE_FAILED {
            get {
                return ResourceManager.GetString("DELETE_PROFILE_FAILED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Failed to delete role! ähnelt.
        /// </summary>
        public static string DELETE_ROLE_FAILED {
            get {
                return ResourceManager.GetString("DELETE_ROLE_FAILED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Failed to delete device software assignment state! ähnelt.
        /// </summary>
        public static string DELETE_SOFTWARE_ASSIGNMENT_STATE_FAILED {
            get {
                return ResourceManager.GetString("DELETE_SOFTWARE_ASSIGNMENT_STATE_FAILED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Failed to delete software collection group! ähnelt.
        /// </summary>
        public static string DELETE_SOFTWARE_COLLECTION_GROUP_FAILED {
            get {
                return ResourceManager.GetString("DELETE_SOFTWARE_COLLECTION_GROUP_FAILED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Failed to delete software collection! ähnelt.
        /// </summary>
        public static string DELETE_SOFTWARE_COLLECTION_TYPE_FAILED {
            get {
                return ResourceManager.GetString("DELETE_SOFTWARE_COLLECTION_TYPE_FAILED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Failed to delete user group! ähnelt.
        /// </summary>
        public static string DELETE_USER_GROUP_FAILED {
            get {
                return ResourceManager.GetString("DELETE_USER_GROUP_FAILED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die A device action with such name already exists! ähnelt.
        /// </summary>
        public static string DEVICE_ACTION_NAME_ALREADY_EXISTS {
            get {
                return ResourceManager.GetString("DEVICE_ACTION_NAME_ALREADY_EXISTS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Device action with the id found in the database ähnelt.
        /// </summary>
        public static string DEVICE_ACTION_NOT_FOUND {
            get {
                return ResourceManager.GetString("DEVICE_ACTION_NOT_FOUND", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Device action result with the id found in the database ähnelt.
        /// </summary>
        public static string DEVICE_ACTION_RESULT_NOT_FOUND {
            get {
                return ResourceManager.GetString("DEVICE_ACTION_RESULT_NOT_FOUND", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die The device group name is already taken! ähnelt.
        /// </summary>
        public static string DEVICE_GROUP_NAME_ALREADY_EXISTS {
            get {
                return ResourceManager.GetString("DEVICE_GROUP_NAME_ALREADY_EXISTS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Device group with the id found in the database ähnelt.
        /// </summary>
        public static string DEVICE_GROUP_NOT_FOUND {
            get {
                return ResourceManager.GetString("DEVICE_GROUP_NOT_FOUND", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die The device group is invalid. ähnelt.
        /// </summary>
        public static string DEVICE_GROUP_NOT_VALID {
            get {
                return ResourceManager.GetString("DEVICE_GROUP_NOT_VALID", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die The device MAC address already exists! ähnelt.
        /// </summary>
        public static string DEVICE_MACADDRESS_ALREADY_EXISTS {
            get {
                return ResourceManager.GetString("DEVICE_MACADDRESS_ALREADY_EXISTS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die The device name already exists! ähnelt.
        /// </summary>
        public static string DEVICE_NAME_ALREADY_EXISTS {
            get {
                return ResourceManager.GetString("DEVICE_NAME_ALREADY_EXISTS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Device with the id found in the database ähnelt.
        /// </summary>
        public static string DEVICE_NOT_FOUND {
            get {
                return ResourceManager.GetString("DEVICE_NOT_FOUND", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die The device is invalid. ähnelt.
        /// </summary>
        public static string DEVICE_NOT_VALID {
            get {
                return ResourceManager.GetString("DEVICE_NOT_VALID", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die The device SMBIOS GUID already exists! ähnelt.
        /// </summary>
        public static string DEVICE_SMBIOSGUID_ALREADY_EXISTS {
            get {
                return ResourceManager.GetString("DEVICE_SMBIOSGUID_ALREADY_EXISTS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Device software assignment summary state with the id found in the database ähnelt.
        /// </summary>
        public static string DEVICE_SOFTWARE_ASSIGNMENT_SUMMARY_STATE_NOT_FOUND {
            get {
                return ResourceManager.GetString("DEVICE_SOFTWARE_ASSIGNMENT_SUMMARY_STATE_NOT_FOUND", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die The device type name is already taken! ähnelt.
        /// </summary>
        public static string DEVICE_TYPE_NAME_ALREADY_EXISTS {
            get {
                return ResourceManager.GetString("DEVICE_TYPE_NAME_ALREADY_EXISTS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Device type with the id found in the database ähnelt.
        /// </summary>
        public static string DEVICE_TYPE_NOT_FOUND {
            get {
                return ResourceManager.GetString("DEVICE_TYPE_NOT_FOUND", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die The device type is invalid. ähnelt.
        /// </summary>
        public static string DEVICE_TYPE_NOT_VALID {
            get {
                return ResourceManager.GetString("DEVICE_TYPE_NOT_VALID", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Disabling a required device variable is not allowed! ähnelt.
        /// </summary>
        public static string EDIT_DEVICE_VARIABLE_NOT_ALLOWED {
            get {
                return ResourceManager.GetString("EDIT_DEVICE_VARIABLE_NOT_ALLOWED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Execution of device action failed. ähnelt.
        /// </summary>
        public static string EXEC_DEVICE_ACTION_FAILED {
            get {
                return ResourceManager.GetString("EXEC_DEVICE_ACTION_FAILED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die One or more devices have the device type that is subject of this request ähnelt.
        /// </summary>
        public static string EXISTING_DEVICES_WITH_DEVICE_TYPE {
            get {
                return ResourceManager.GetString("EXISTING_DEVICES_WITH_DEVICE_TYPE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die One or more profiles have the device group that is subject of this request ähnelt.
        /// </summary>
        public static string EXISTING_PROFILES_WITH_DEVICE_GROUP {
            get {
                return ResourceManager.GetString("EXISTING_PROFILES_WITH_DEVICE_GROUP", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die One or more profiles have the role that is subject of this request ähnelt.
        /// </summary>
        public static string EXISTING_PROFILES_WITH_ROLE {
            get {
                return ResourceManager.GetString("EXISTING_PROFILES_WITH_ROLE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die One or more profiles have the software collection group that is subject of this request ähnelt.
        /// </summary>
        public static string EXISTING_PROFILES_WITH_SOFTWARE_COLLECTION_GROUP {
            get {
                return ResourceManager.GetString("EXISTING_PROFILES_WITH_SOFTWARE_COLLECTION_GROUP", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die One or more profiles have the user group that is subject of this request ähnelt.
        /// </summary>
        public static string EXISTING_PROFILES_WITH_USER_GROUP {
            get {
                return ResourceManager.GetString("EXISTING_PROFILES_WITH_USER_GROUP", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Failed to expand device environment variables! ähnelt.
        /// </summary>
        public static string EXPAND_DEVICE_ENVIRONMENT_VARIABLES_FAILED {
            get {
                return ResourceManager.GetString("EXPAND_DEVICE_ENVIRONMENT_VARIABLES_FAILED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Failed to fetch access control data! ähnelt.
        /// </summary>
        public static string GET_ACCESS_CONTROL_DATA_FAILED {
            get {
                return ResourceManager.GetString("GET_ACCESS_CONTROL_DATA_FAILED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Failed to get available device! ähnelt.
        /// </summary>
        public static string GET_AVAILABLE_DEVICE_FAILED {
            get {
                return ResourceManager.GetString("GET_AVAILABLE_DEVICE_FAILED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Failed to get device action! ähnelt.
        /// </summary>
        public static string GET_DEVICE_ACTION_FAILED {
            get {
                return ResourceManager.GetString("GET_DEVICE_ACTION_FAILED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Failed to get device action result! ähnelt.
        /// </summary>
        public static string GET_DEVICE_ACTION_RESULT_FAILED {
            get {
                return ResourceManager.GetString("GET_DEVICE_ACTION_RESULT_FAILED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Failed to get device client action command! ähnelt.
        /// </summary>
        public static string GET_DEVICE_CLIENT_ACTION_COMMAND_FAILED {
            get {
                return ResourceManager.GetString("GET_DEVICE_CLIENT_ACTION_COMMAND_FAILED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Failed to get device count! ähnelt.
        /// </summary>
        public static string GET_DEVICE_COUNT_FAILED {
            get {
                return ResourceManager.GetString("GET_DEVICE_COUNT_FAILED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Failed to get device! ähnelt.
        /// </summary>
        public static string GET_DEVICE_FAILED {
            get {
                return ResourceManager.GetString("GET_DEVICE_FAILED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Failed to get device group! ähnelt.
        /// </summary>
        public static string GET_DEVICE_GROUP_FAILED {
            get {
                return ResourceManager.GetString("GET_DEVICE_GROUP_FAILED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Failed to get device configuration error! ähnelt.
        /// </summary>
        public static string GET_DEVICE_STATE_FAILED {
            get {
                return ResourceManager.GetString("GET_DEVICE_STATE_FAILED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Failed to get device types analysis! ähnelt.
        /// </summary>
        public static string GET_DEVICE_TYPE_ANALYSIS_FAILED {
            get {
                return ResourceManager.GetString("GET_DEVICE_TYPE_ANALYSIS_FAILED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Failed to get device type count! ähnelt.
        /// </summary>
        public static string GET_DEVICE_TYPE_COUNT_FAILED {
            get {
                return ResourceManager.GetString("GET_DEVICE_TYPE_COUNT_FAILED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Failed to get device type! ähnelt.
        /// </summary>
        public static string GET_DEVICE_TYPE_FAILED {
            get {
                return ResourceManager.GetString("GET_DEVICE_TYPE_FAILED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Failed to get status of the device import job! ähnelt.
        /// </summary>
        public static string GET_IMPORT_DEVICE_HANDLE_FAILED {
            get {
                return ResourceManager.GetString("GET_IMPORT_DEVICE_HANDLE_FAILED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Failed to get license info! ähnelt.
        /// </summary>
        public static string GET_LICENSE_INFO_FAILED {
            get {
                return ResourceManager.GetString("GET_LICENSE_INFO_FAILED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Failed to get profile constraints! ähnelt.
        /// </summary>
        public static string GET_PROFILE_CONSTRATINT_FAILED {
            get {
                return ResourceManager.GetString("GET_PROFILE_CONSTRATINT_FAILED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Failed to get profile! ähnelt.
        /// </summary>
        public static string GET_PROFILE_FAILED {
            get {
                return ResourceManager.GetString("GET_PROFILE_FAILED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Failed to get role! ähnelt.
        /// </summary>
        public static string GET_ROLE_FAILED {
            get {
                return ResourceManager.GetString("GET_ROLE_FAILED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Failed to get server state! ähnelt.
        /// </summary>
        public static string GET_SERVER_STATE_FAILED {
            get {
                return ResourceManager.GetString("GET_SERVER_STATE_FAILED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Failed to get software collection group! ähnelt.
        /// </summary>
        public static string GET_SOFTWARE_COLLECTION_GROUP_FAILED {
            get {
                return ResourceManager.GetString("GET_SOFTWARE_COLLECTION_GROUP_FAILED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Failed to get software collection type! ähnelt.
        /// </summary>
        public static string GET_SOFTWARE_COLLECTION_TYPE_FAILED {
            get {
                return ResourceManager.GetString("GET_SOFTWARE_COLLECTION_TYPE_FAILED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Failed to get device software assignment state! ähnelt.
        /// </summary>
        public static string GET_SOFTWARE_STATE_FAILED {
            get {
                return ResourceManager.GetString("GET_SOFTWARE_STATE_FAILED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Failed to get staging state! ähnelt.
        /// </summary>
        public static string GET_STAGING_STATE_FAILED {
            get {
                return ResourceManager.GetString("GET_STAGING_STATE_FAILED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Failed to get user count! ähnelt.
        /// </summary>
        public static string GET_USER_COUNT_FAILED {
            get {
                return ResourceManager.GetString("GET_USER_COUNT_FAILED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Failed to get user! ähnelt.
        /// </summary>
        public static string GET_USER_FAILED {
            get {
                return ResourceManager.GetString("GET_USER_FAILED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Failed to get user group! ähnelt.
        /// </summary>
        public static string GET_USER_GROUP_FAILED {
            get {
                return ResourceManager.GetString("GET_USER_GROUP_FAILED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Failed to get version info! ähnelt.
        /// </summary>
        public static string GET_VERSION_INFO_FAILED {
            get {
                return ResourceManager.GetString("GET_VERSION_INFO_FAILED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Failed to get Windows Update compliance data! ähnelt.
        /// </summary>
        public static string GET_WINDOWS_UPDATE_COMPLIANCE_DATA_FAILED {
            get {
                return ResourceManager.GetString("GET_WINDOWS_UPDATE_COMPLIANCE_DATA_FAILED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Failed to get Windows Update compliance info! ähnelt.
        /// </summary>
        public static string GET_WINDOWS_UPDATE_COMPLIANCE_INFO {
            get {
                return ResourceManager.GetString("GET_WINDOWS_UPDATE_COMPLIANCE_INFO", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Failed to get Windows Update scan data! ähnelt.
        /// </summary>
        public static string GET_WINDOWS_UPDATE_SCAN_DATA_FAILED {
            get {
                return ResourceManager.GetString("GET_WINDOWS_UPDATE_SCAN_DATA_FAILED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Failed to get device Windows Update summary state! ähnelt.
        /// </summary>
        public static string GET_WINDOWS_UPDATE_SUMMARY_STATE_FAILED {
            get {
                return ResourceManager.GetString("GET_WINDOWS_UPDATE_SUMMARY_STATE_FAILED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Failed to get worker thread pool state! ähnelt.
        /// </summary>
        public static string GET_WORKER_THREAD_POOL_STATE_FAILED {
            get {
                return ResourceManager.GetString("GET_WORKER_THREAD_POOL_STATE_FAILED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Failed to import devices! ähnelt.
        /// </summary>
        public static string IMPORT_DEVICES_FAILED {
            get {
                return ResourceManager.GetString("IMPORT_DEVICES_FAILED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die The service does not support the requested API version. ähnelt.
        /// </summary>
        public static string INCOMPATIBLE_SERVICE_VERSION {
            get {
                return ResourceManager.GetString("INCOMPATIBLE_SERVICE_VERSION", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die The device action context is invalid. ähnelt.
        /// </summary>
        public static string INVALID_DEVICE_ACTION_CONTEXT {
            get {
                return ResourceManager.GetString("INVALID_DEVICE_ACTION_CONTEXT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die The device state is invalid. ähnelt.
        /// </summary>
        public static string INVALID_DEVICE_STATE {
            get {
                return ResourceManager.GetString("INVALID_DEVICE_STATE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die The staging state is invalid! ähnelt.
        /// </summary>
        public static string INVALID_STAGING_STATE {
            get {
                return ResourceManager.GetString("INVALID_STAGING_STATE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die The license has expired. ähnelt.
        /// </summary>
        public static string LICENSE_EXPIRED {
            get {
                return ResourceManager.GetString("LICENSE_EXPIRED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Failed to list archived jobs ähnelt.
        /// </summary>
        public static string LIST_ARCHIVED_JOBS_FAILED {
            get {
                return ResourceManager.GetString("LIST_ARCHIVED_JOBS_FAILED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Failed to list available devices! ähnelt.
        /// </summary>
        public static string LIST_AVAILABLE_DEVICES_FAILED {
            get {
                return ResourceManager.GetString("LIST_AVAILABLE_DEVICES_FAILED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Failed to list device action infos! ähnelt.
        /// </summary>
        public static string LIST_DEVICE_ACTION_INFOS_FAILED {
            get {
                return ResourceManager.GetString("LIST_DEVICE_ACTION_INFOS_FAILED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Failed to list device group compliance values! ähnelt.
        /// </summary>
        public static string LIST_DEVICE_GROUP_COMPLIANCE_VALUES_FAILED {
            get {
                return ResourceManager.GetString("LIST_DEVICE_GROUP_COMPLIANCE_VALUES_FAILED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Failed to get device group infos! ähnelt.
        /// </summary>
        public static string LIST_DEVICE_GROUP_INFOS_FAILED {
            get {
                return ResourceManager.GetString("LIST_DEVICE_GROUP_INFOS_FAILED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Failed to list device infos! ähnelt.
        /// </summary>
        public static string LIST_DEVICE_INFOS_FAILED {
            get {
                return ResourceManager.GetString("LIST_DEVICE_INFOS_FAILED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Failed to list device type infos! ähnelt.
        /// </summary>
        public static string LIST_DEVICE_TYPE_INFOS_FAILED {
            get {
                return ResourceManager.GetString("LIST_DEVICE_TYPE_INFOS_FAILED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Failed to list incomplete software assingment states! ähnelt.
        /// </summary>
        public static string LIST_INCOMPLETE_SOFTWARE_ASSINGMENT_STATES_FAILED {
            get {
                return ResourceManager.GetString("LIST_INCOMPLETE_SOFTWARE_ASSINGMENT_STATES_FAILED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Failed to list jobs! ähnelt.
        /// </summary>
        public static string LIST_JOBS_FAILED {
            get {
                return ResourceManager.GetString("LIST_JOBS_FAILED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Failed to list permissions! ähnelt.
        /// </summary>
        public static string LIST_PERMISSIONS_FAILED {
            get {
                return ResourceManager.GetString("LIST_PERMISSIONS_FAILED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Failed to list primary user infos! ähnelt.
        /// </summary>
        public static string LIST_PRIMARY_USERS_FAILED {
            get {
                return ResourceManager.GetString("LIST_PRIMARY_USERS_FAILED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Failed to list profile condition values! ähnelt.
        /// </summary>
        public static string LIST_PROFILE_CONDITION_VALUES_FAILED {
            get {
                return ResourceManager.GetString("LIST_PROFILE_CONDITION_VALUES_FAILED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Failed to list profile user access items! ähnelt.
        /// </summary>
        public static string LIST_PROFILE_DEVICE_ACCESS_ITEMS_FAILED {
            get {
                return ResourceManager.GetString("LIST_PROFILE_DEVICE_ACCESS_ITEMS_FAILED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Failed to list profile device type access items! ähnelt.
        /// </summary>
        public static string LIST_PROFILE_DEVICE_TYPE_ACCESS_ITEMS_FAILED {
            get {
                return ResourceManager.GetString("LIST_PROFILE_DEVICE_TYPE_ACCESS_ITEMS_FAILED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Failed to list profile software collection type access items! ähnelt.
        /// </summary>
        public static string LIST_PROFILE_SOFTWARE_COLLECTION_TYPE_ACCESS_ITEMS_FAILED {
            get {
                return ResourceManager.GetString("LIST_PROFILE_SOFTWARE_COLLECTION_TYPE_ACCESS_ITEMS_FAILED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Failed to list profile user access items! ähnelt.
        /// </summary>
        public static string LIST_PROFILE_USER_ACCESS_ITEMS_FAILED {
            get {
                return ResourceManager.GetString("LIST_PROFILE_USER_ACCESS_ITEMS_FAILED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Failed to list profiles! ähnelt.
        /// </summary>
        public static string LIST_PROFILES_FAILED {
            get {
                return ResourceManager.GetString("LIST_PROFILES_FAILED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Failed to list role infos! ähnelt.
        /// </summary>
        public static string LIST_ROLE_INFOS_FAILED {
            get {
                return ResourceManager.GetString("LIST_ROLE_INFOS_FAILED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Failed to list software collection group infos! ähnelt.
        /// </summary>
        public static string LIST_SOFTWARE_COLLECTION_GROUP_INFOS_FAILED {
            get {
                return ResourceManager.GetString("LIST_SOFTWARE_COLLECTION_GROUP_INFOS_FAILED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Failed to list software collection infos! ähnelt.
        /// </summary>
        public static string LIST_SOFTWARE_COLLECTION_INFOS_FAILED {
            get {
                return ResourceManager.GetString("LIST_SOFTWARE_COLLECTION_INFOS_FAILED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Failed to list software collection types! ähnelt.
        /// </summary>
        public static string LIST_SOFTWARE_COLLECTION_TYPES_FAILED {
            get {
                return ResourceManager.GetString("LIST_SOFTWARE_COLLECTION_TYPES_FAILED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Failed to list software deployment device type states! ähnelt.
        /// </summary>
        public static string LIST_SOFTWARE_DEPLOYMENT_DT_STATES_FAILED {
            get {
                return ResourceManager.GetString("LIST_SOFTWARE_DEPLOYMENT_DT_STATES_FAILED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Failed to list software deployment states! ähnelt.
        /// </summary>
        public static string LIST_SOFTWARE_DEPLOYMENT_STATES_FAILED {
            get {
                return ResourceManager.GetString("LIST_SOFTWARE_DEPLOYMENT_STATES_FAILED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Failed to list staging sequence states! ähnelt.
        /// </summary>
        public static string LIST_STAGING_SEQUENCE_STATES_FAILED {
            get {
                return ResourceManager.GetString("LIST_STAGING_SEQUENCE_STATES_FAILED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Failed to list status viewer messages! ähnelt.
        /// </summary>
        public static string LIST_STATUS_VIEWER_MESSAGES_FAILED {
            get {
                return ResourceManager.GetString("LIST_STATUS_VIEWER_MESSAGES_FAILED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Failed to list user device relations! ähnelt.
        /// </summary>
        public static string LIST_USER_DEVICE_RELATIONS_FAILED {
            get {
                return ResourceManager.GetString("LIST_USER_DEVICE_RELATIONS_FAILED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Failed to list user groups! ähnelt.
        /// </summary>
        public static string LIST_USER_GROUPS_FAILED {
            get {
                return ResourceManager.GetString("LIST_USER_GROUPS_FAILED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Failed to list user infos! ähnelt.
        /// </summary>
        public static string LIST_USER_INFOS_FAILED {
            get {
                return ResourceManager.GetString("LIST_USER_INFOS_FAILED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Failed to list users! ähnelt.
        /// </summary>
        public static string LIST_USERS_FAILED {
            get {
                return ResourceManager.GetString("LIST_USERS_FAILED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Failed to list Windows Update data items! ähnelt.
        /// </summary>
        public static string LIST_WINDOWS_UPDATE_DATA_ITEMS_FAILED {
            get {
                return ResourceManager.GetString("LIST_WINDOWS_UPDATE_DATA_ITEMS_FAILED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die The maximum number of device types has been reached! ähnelt.
        /// </summary>
        public static string MAXIMUM_NUMBER_OF_DEVICE_TYPES_REACHED {
            get {
                return ResourceManager.GetString("MAXIMUM_NUMBER_OF_DEVICE_TYPES_REACHED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die The maximum number of devices has been reached! ähnelt.
        /// </summary>
        public static string MAXIMUM_NUMBER_OF_DEVICES_REACHED {
            get {
                return ResourceManager.GetString("MAXIMUM_NUMBER_OF_DEVICES_REACHED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Failed to modify device MAC and GUID! ähnelt.
        /// </summary>
        public static string MODIFY_DEVICE_MAC_GUID_FAILED {
            get {
                return ResourceManager.GetString("MODIFY_DEVICE_MAC_GUID_FAILED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Permission with such type not found! ähnelt.
        /// </summary>
        public static string PERMISSION_NOT_FOUND {
            get {
                return ResourceManager.GetString("PERMISSION_NOT_FOUND", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Failed to prepare execute device action! ähnelt.
        /// </summary>
        public static string PREPARE_EXECUTE_DEVICE_ACTION_FAILED {
            get {
                return ResourceManager.GetString("PREPARE_EXECUTE_DEVICE_ACTION_FAILED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die The profile name is already taken! ähnelt.
        /// </summary>
        public static string PROFILE_NAME_ALREADY_EXISTS {
            get {
                return ResourceManager.GetString("PROFILE_NAME_ALREADY_EXISTS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Profile with the id found in the database ähnelt.
        /// </summary>
        public static string PROFILE_NOT_FOUND {
            get {
                return ResourceManager.GetString("PROFILE_NOT_FOUND", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die The profile is invalid. ähnelt.
        /// </summary>
        public static string PROFILE_NOT_VALID {
            get {
                return ResourceManager.GetString("PROFILE_NOT_VALID", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Failed to publish device import template! ähnelt.
        /// </summary>
        public static string PUBLISH_IMPORT_DEVICE_TEMPLATE_FAILED {
            get {
                return ResourceManager.GetString("PUBLISH_IMPORT_DEVICE_TEMPLATE_FAILED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Failed to read Devices from file! ähnelt.
        /// </summary>
        public static string READ_IMPORT_DEVICE_FILE_FAILED {
            get {
                return ResourceManager.GetString("READ_IMPORT_DEVICE_FILE_FAILED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Failed to register device client action command! ähnelt.
        /// </summary>
        public static string REGISTER_DEVICE_CLIENT_ACTION_COMMAND_FAILED {
            get {
                return ResourceManager.GetString("REGISTER_DEVICE_CLIENT_ACTION_COMMAND_FAILED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Removing built-in devcice actions is not allowed! ähnelt.
        /// </summary>
        public static string REMOVING_BUILTIN_DEVICE_ACTION_NOT_ALLOWED {
            get {
                return ResourceManager.GetString("REMOVING_BUILTIN_DEVICE_ACTION_NOT_ALLOWED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Failed to replace device! ähnelt.
        /// </summary>
        public static string REPLACE_DEVICE_FAILED {
            get {
                return ResourceManager.GetString("REPLACE_DEVICE_FAILED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Failed to reset device software assignment state! ähnelt.
        /// </summary>
        public static string RESET_SOFTWARE_ASSIGNMENT_STATE_FAILED {
            get {
                return ResourceManager.GetString("RESET_SOFTWARE_ASSIGNMENT_STATE_FAILED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die The role name is already taken! ähnelt.
        /// </summary>
        public static string ROLE_NAME_ALREADY_EXISTS {
            get {
                return ResourceManager.GetString("ROLE_NAME_ALREADY_EXISTS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Role with the id found in the database ähnelt.
        /// </summary>
        public static string ROLE_NOT_FOUND {
            get {
                return ResourceManager.GetString("ROLE_NOT_FOUND", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die The role is invalid. ähnelt.
        /// </summary>
        public static string ROLE_NOT_VALID {
            get {
                return ResourceManager.GetString("ROLE_NOT_VALID", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Failed to save imported Devices in an indepenent file! ähnelt.
        /// </summary>
        public static string SAVE_IMPORT_DEVICE_FILE_FAILED {
            get {
                return ResourceManager.GetString("SAVE_IMPORT_DEVICE_FILE_FAILED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die The service unavailable. ähnelt.
        /// </summary>
        public static string SERVICE_NOT_AVAILABLE {
            get {
                return ResourceManager.GetString("SERVICE_NOT_AVAILABLE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Failed to set staging state! ähnelt.
        /// </summary>
        public static string SET_STAGING_STATE_FAILED {
            get {
                return ResourceManager.GetString("SET_STAGING_STATE_FAILED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Software assignment state with the id found in the database ähnelt.
        /// </summary>
        public static string SOFTWARE_ASSIGNMENT_STATE_NOT_FOUND {
            get {
                return ResourceManager.GetString("SOFTWARE_ASSIGNMENT_STATE_NOT_FOUND", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die The software collection group name is already taken! ähnelt.
        /// </summary>
        public static string SOFTWARE_COLLECTION_GROUP_NAME_ALREADY_EXISTS {
            get {
                return ResourceManager.GetString("SOFTWARE_COLLECTION_GROUP_NAME_ALREADY_EXISTS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Software collection group with the id found in the database ähnelt.
        /// </summary>
        public static string SOFTWARE_COLLECTION_GROUP_NOT_FOUND {
            get {
                return ResourceManager.GetString("SOFTWARE_COLLECTION_GROUP_NOT_FOUND", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die The software collection group is invalid. ähnelt.
        /// </summary>
        public static string SOFTWARE_COLLECTION_GROUP_NOT_VALID {
            get {
                return ResourceManager.GetString("SOFTWARE_COLLECTION_GROUP_NOT_VALID", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die The software collection type name is already taken! ähnelt.
        /// </summary>
        public static string SOFTWARE_COLLECTION_TYPE_ALREADY_EXISTS {
            get {
                return ResourceManager.GetString("SOFTWARE_COLLECTION_TYPE_ALREADY_EXISTS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Software collection type with the id found in the database ähnelt.
        /// </summary>
        public static string SOFTWARE_COLLECTION_TYPE_NOT_FOUND {
            get {
                return ResourceManager.GetString("SOFTWARE_COLLECTION_TYPE_NOT_FOUND", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die The software collection type is invalid. ähnelt.
        /// </summary>
        public static string SOFTWARE_COLLECTION_TYPE_NOT_VALID {
            get {
                return ResourceManager.GetString("SOFTWARE_COLLECTION_TYPE_NOT_VALID", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Failed to stage devices! ähnelt.
        /// </summary>
        public static string STAGE_DEVICES_FAILED {
            get {
                return ResourceManager.GetString("STAGE_DEVICES_FAILED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Staging limit reached! ähnelt.
        /// </summary>
        public static string STAGING_LIMIT_REACHED {
            get {
                return ResourceManager.GetString("STAGING_LIMIT_REACHED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die A transition from current to desired state is not defined! ähnelt.
        /// </summary>
        public static string STAGING_STATE_TRANSITION_NOT_DEFINED {
            get {
                return ResourceManager.GetString("STAGING_STATE_TRANSITION_NOT_DEFINED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Failed to start device action! ähnelt.
        /// </summary>
        public static string START_DEVICE_ACTION_FAILED {
            get {
                return ResourceManager.GetString("START_DEVICE_ACTION_FAILED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Failed to start worker thread pool! ähnelt.
        /// </summary>
        public static string START_WORKER_THREAD_POOL_FAILED {
            get {
                return ResourceManager.GetString("START_WORKER_THREAD_POOL_FAILED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Failed to stop worker thread pool! ähnelt.
        /// </summary>
        public static string STOP_WORKER_THREAD_POOL_FAILED {
            get {
                return ResourceManager.GetString("STOP_WORKER_THREAD_POOL_FAILED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Number of devices would exceed limit ähnelt.
        /// </summary>
        public static string SW_ASSIGNMENT_DEVICE_LIMIT_REACHED {
            get {
                return ResourceManager.GetString("SW_ASSIGNMENT_DEVICE_LIMIT_REACHED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Number of users would exceed limit ähnelt.
        /// </summary>
        public static string SW_ASSIGNMENT_USER_LIMIT_REACHED {
            get {
                return ResourceManager.GetString("SW_ASSIGNMENT_USER_LIMIT_REACHED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Failed to synchronize device! ähnelt.
        /// </summary>
        public static string SYNCHRONIZE_DEVICE_FAILED {
            get {
                return ResourceManager.GetString("SYNCHRONIZE_DEVICE_FAILED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die The identity is not authenticated! ähnelt.
        /// </summary>
        public static string UNAUTHENTICATED_IDENTITY {
            get {
                return ResourceManager.GetString("UNAUTHENTICATED_IDENTITY", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Unknown error has occurred! ähnelt.
        /// </summary>
        public static string UNKNOWN_ERROR {
            get {
                return ResourceManager.GetString("UNKNOWN_ERROR", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Updating a built-in profile is not allowed! ähnelt.
        /// </summary>
        public static string UPDATE_BUILTIN_PROFILE_NOT_ALLOWED {
            get {
                return ResourceManager.GetString("UPDATE_BUILTIN_PROFILE_NOT_ALLOWED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Updating a built-in role is not allowed! ähnelt.
        /// </summary>
        public static string UPDATE_BUILTIN_ROLE_NOT_ALLOWED {
            get {
                return ResourceManager.GetString("UPDATE_BUILTIN_ROLE_NOT_ALLOWED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Failed to update device! ähnelt.
        /// </summary>
        public static string UPDATE_DEVICE_FAILED {
            get {
                return ResourceManager.GetString("UPDATE_DEVICE_FAILED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Failed to update device group! ähnelt.
        /// </summary>
        public static string UPDATE_DEVICE_GROUP_FAILED {
            get {
                return ResourceManager.GetString("UPDATE_DEVICE_GROUP_FAILED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Failed to update device software deployment states! ähnelt.
        /// </summary>
        public static string UPDATE_DEVICE_SW_DEPL_STATES_FAILED {
            get {
                return ResourceManager.GetString("UPDATE_DEVICE_SW_DEPL_STATES_FAILED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Failed to update device type! ähnelt.
        /// </summary>
        public static string UPDATE_DEVICE_TYPE_FAILED {
            get {
                return ResourceManager.GetString("UPDATE_DEVICE_TYPE_FAILED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Failed to update profile! ähnelt.
        /// </summary>
        public static string UPDATE_PROFILE_FAILED {
            get {
                return ResourceManager.GetString("UPDATE_PROFILE_FAILED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Failed to update role! ähnelt.
        /// </summary>
        public static string UPDATE_ROLE_FAILED {
            get {
                return ResourceManager.GetString("UPDATE_ROLE_FAILED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Failed to update software collection group! ähnelt.
        /// </summary>
        public static string UPDATE_SOFTWARE_COLLECTION_GROUP_FAILED {
            get {
                return ResourceManager.GetString("UPDATE_SOFTWARE_COLLECTION_GROUP_FAILED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Failed to update software collection type! ähnelt.
        /// </summary>
        public static string UPDATE_SOFTWARE_COLLECTION_TYPE_FAILED {
            get {
                return ResourceManager.GetString("UPDATE_SOFTWARE_COLLECTION_TYPE_FAILED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Failed to update software collections! ähnelt.
        /// </summary>
        public static string UPDATE_SOFTWARE_COLLECTIONS_FAILED {
            get {
                return ResourceManager.GetString("UPDATE_SOFTWARE_COLLECTIONS_FAILED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Failed to update user! ähnelt.
        /// </summary>
        public static string UPDATE_USER_FAILED {
            get {
                return ResourceManager.GetString("UPDATE_USER_FAILED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Failed to update user group! ähnelt.
        /// </summary>
        public static string UPDATE_USER_GROUP_FAILED {
            get {
                return ResourceManager.GetString("UPDATE_USER_GROUP_FAILED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Failed to update Windows Update states! ähnelt.
        /// </summary>
        public static string UPDATE_WINDOWS_UPDATE_STATES_FAILED {
            get {
                return ResourceManager.GetString("UPDATE_WINDOWS_UPDATE_STATES_FAILED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die A user group contains an invalid condition (e.g. unknown property name..) ähnelt.
        /// </summary>
        public static string USER_GROUP_CONTAINS_A_INVALID_CONDITION {
            get {
                return ResourceManager.GetString("USER_GROUP_CONTAINS_A_INVALID_CONDITION", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die A user group has to contain at least one condition! ähnelt.
        /// </summary>
        public static string USER_GROUP_CONTAINS_NO_CONDITION {
            get {
                return ResourceManager.GetString("USER_GROUP_CONTAINS_NO_CONDITION", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die The user group name is already taken! ähnelt.
        /// </summary>
        public static string USER_GROUP_NAME_ALREADY_EXISTS {
            get {
                return ResourceManager.GetString("USER_GROUP_NAME_ALREADY_EXISTS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die User group with the id found in the database ähnelt.
        /// </summary>
        public static string USER_GROUP_NOT_FOUND {
            get {
                return ResourceManager.GetString("USER_GROUP_NOT_FOUND", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die The user group is invalid. ähnelt.
        /// </summary>
        public static string USER_GROUP_NOT_VALID {
            get {
                return ResourceManager.GetString("USER_GROUP_NOT_VALID", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die There is a problem with the authentication configuration of the web service. Please contact your system administrator. ähnelt.
        /// </summary>
        public static string WEB_CONFIGURATION_EXCEPTION {
            get {
                return ResourceManager.GetString("WEB_CONFIGURATION_EXCEPTION", resourceCulture);
            }
        }
    }
}
