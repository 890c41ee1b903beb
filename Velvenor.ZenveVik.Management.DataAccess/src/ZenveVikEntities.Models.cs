/*
 * Entity classes for the context, one for each DbSet. Scalar properties carry column values, and
 * virtual properties link related entities. Integer foreign keys such as DeviceTypeID sit beside
 * the navigation they match. Each constructor does nothing but fill collection navigations with
 * empty HashSets, so a new entity can take children before it is saved. Since the context turns
 * lazy loading off, navigations on queried entities hold only what the query loaded. The v_
 * classes have no navigation properties at all and carry only scalar columns.
 */
namespace Velvenor.ZenveVik.Management.DataAccess
{
    using System;
    using System.Collections.Generic;
    
    /// <summary>
    /// Bool-typed detail of a DeviceVariable. It has no foreign key property of its own, so the
    /// DeviceVariable navigation is its only link to its variable.
    /// </summary>
    public class BoolDeviceVariable
    {
        public int ID { get; set; }
        public bool DefaultValue { get; set; }
    
        public virtual DeviceVariable DeviceVariable { get; set; }
    }
    
    /// <summary>
    /// Rule on a DeviceGroup. DeviceGroupID is a non-nullable int, so a condition always names a
    /// group. Pattern and Type are stored as given, and nothing in this class checks the pattern or
    /// limits Type.
    /// </summary>
    public class Condition
    {
        public int ID { get; set; }
        public int DeviceGroupID { get; set; }
        public string Name { get; set; }
        public string Pattern { get; set; }
        public int Type { get; set; }
    
        public virtual DeviceGroup DeviceGroup { get; set; }
    }
    
    /// <summary>
    /// Central device record. DeviceTypeID is a non-nullable int, so every device names a type.
    /// DeviceState, WindowsUpdateState and StagingState are single navigations with no foreign key
    /// property on either side, so each pairs one row with one device through the mapping alone.
    /// </summary>
    public class Device
    {
        public Device()
        {
            this.DeviceActionResult = new HashSet<DeviceActionResult>();
            this.DeviceVariableAssignment = new HashSet<DeviceVariableAssignment>();
            this.UserDeviceRelation = new HashSet<UserDeviceRelation>();
        }
    
        public int ID { get; set; }
        public string Name { get; set; }
        public string MacAddress { get; set; }
        /// <summary>
        /// Null when no SMBIOS GUID is known. Name and MacAddress are plain strings with no format
        /// check in this class.
        /// </summary>
        public Nullable<System.Guid> SMBiosGuid { get; set; }
        /// <summary>
        /// A DateTime with no Kind handling here, so whether it holds local time or UTC depends on
        /// the code that sets it.
        /// </summary>
        public System.DateTime CreationTime { get; set; }
        public int DeviceTypeID { get; set; }
    
        public virtual ICollection<DeviceActionResult> DeviceActionResult { get; set; }
        public virtual DeviceState DeviceState { get; set; }
        public virtual ICollection<DeviceVariableAssignment> DeviceVariableAssignment { get; set; }
        public virtual WindowsUpdateState WindowsUpdateState { get; set; }
        public virtual StagingState StagingState { get; set; }
        public virtual DeviceType DeviceType { get; set; }
        public virtual ICollection<UserDeviceRelation> UserDeviceRelation { get; set; }
    }
    
    /// <summary>
    /// Named command definition. DeviceActionResult rows point back to it through DeviceActionID
    /// and keep their own Command and Timeout columns, so editing an action does not alter results
    /// already stored.
    /// </summary>
    public class DeviceAction
    {
        public DeviceAction()
        {
            this.DeviceActionResult = new HashSet<DeviceActionResult>();
        }
    
        public int ID { get; set; }
        public string Name { get; set; }
        public string Command { get; set; }
        public int Context { get; set; }
        /// <summary>
        /// This is a nullable long, while DeviceActionResult.Timeout is a non-null int. Carrying a
        /// value across needs a default for null and cannot hold values above int.MaxValue.
        /// </summary>
        public Nullable<long> Timeout { get; set; }
        public bool BuiltIn { get; set; }
        public string GroupName { get; set; }
        /// <summary>
        /// When this is null the action belongs to no device type, and the DeviceType navigation is
        /// null as well.
        /// </summary>
        public Nullable<int> DeviceTypeID { get; set; }
    
        public virtual ICollection<DeviceActionResult> DeviceActionResult { get; set; }
        public virtual DeviceType DeviceType { get; set; }
    }
    
    /// <summary>
    /// One piece of output from a single run. DeviceActionResultID is required, and Type is a bare
    /// int whose values are not defined in this class.
    /// </summary>
    public class DeviceActionOutput
    {
        public int ID { get; set; }
        public int DeviceActionResultID { get; set; }
        public int Type { get; set; }
        public string Data { get; set; }
    
        public virtual DeviceActionResult DeviceActionResult { get; set; }
    }
    
    /// <summary>
    /// One run of an action on one device. DeviceActionID and DeviceID are both non-nullable, so
    /// every result names both.
    /// </summary>
    public class DeviceActionResult
    {
        public DeviceActionResult()
        {
            this.DeviceActionOutput = new HashSet<DeviceActionOutput>();
        }
    
        public int ID { get; set; }
        public int DeviceActionID { get; set; }
        public int DeviceID { get; set; }
        public string UserName { get; set; }
        public string Command { get; set; }
        public int Timeout { get; set; }
        public int State { get; set; }
        public string ErrorMessage { get; set; }
        /// <summary>
        /// StartTime, ExitTime and ExitCode are nullable, so a run that has not started or finished
        /// can be stored with them empty while State holds its progress as an int.
        /// </summary>
        public Nullable<System.DateTime> StartTime { get; set; }
        public Nullable<System.DateTime> ExitTime { get; set; }
        public Nullable<int> ExitCode { get; set; }
    
        public virtual DeviceAction DeviceAction { get; set; }
        public virtual ICollection<DeviceActionOutput> DeviceActionOutput { get; set; }
        public virtual Device Device { get; set; }
    }
    
    /// <summary>
    /// Command tied to a device type, with TriggerType as a bare int that has no range check here.
    /// </summary>
    public class DeviceEvent
    {
        public int ID { get; set; }
        public int DeviceTypeID { get; set; }
        public int TriggerType { get; set; }
        public string Command { get; set; }
    
        public virtual DeviceType DeviceType { get; set; }
    }
    
    /// <summary>
    /// Group of devices that meet all of its conditions; profiles reach the devices through it.
    /// </summary>
    public class DeviceGroup
    {
        /// <summary>
        /// Starts both collections empty, so conditions and profiles can be added before the group
        /// is saved.
        /// </summary>
        public DeviceGroup()
        {
            this.Condition = new HashSet<Condition>();
            this.Profile = new HashSet<Profile>();
        }
    
        public int ID { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
    
        public virtual ICollection<Condition> Condition { get; set; }
        /// <summary>
        /// Profile and DeviceGroup point at each other through collections with no join class, so
        /// EF keeps their pairings in a join table it manages. Adding to or removing from either
        /// collection changes those pairings.
        /// </summary>
        public virtual ICollection<Profile> Profile { get; set; }
    }
    
    /// <summary>
    /// Per-device state row with no DeviceID, linked to its device only through the Device
    /// navigation. LastState beside State keeps the previous state code next to the current one.
    /// </summary>
    public class DeviceState
    {
        public int ID { get; set; }
        public int LastState { get; set; }
        public int State { get; set; }
        public int NumOpenUpdateRequests { get; set; }
        public int NumUpdateRequestsFailed { get; set; }
        public bool StageDeviceAfterCreation { get; set; }
        /// <summary>
        /// A null ErrorType means no error type is recorded. ErrorArgument is a free string beside
        /// it.
        /// </summary>
        public Nullable<int> ErrorType { get; set; }
        public string ErrorArgument { get; set; }
        public System.DateTime RefreshTime { get; set; }
    
        public virtual Device Device { get; set; }
    }
    
    /// <summary>
    /// Owns devices, actions, events, enum data types and variables, and each of those collections
    /// starts empty.
    /// </summary>
    public class DeviceType
    {
        public DeviceType()
        {
            this.Device = new HashSet<Device>();
            this.DeviceAction = new HashSet<DeviceAction>();
            this.DeviceEvent = new HashSet<DeviceEvent>();
            this.EnumDataType = new HashSet<EnumDataType>();
            this.DeviceVariable = new HashSet<DeviceVariable>();
        }
    
        public int ID { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// Stored as text. This class does not apply the pattern to Device.Name.
        /// </summary>
        public string DeviceNameValidationPattern { get; set; }
        public string CollectionID { get; set; }
        public System.DateTime CreationTime { get; set; }
    
        public virtual ICollection<Device> Device { get; set; }
        public virtual ICollection<DeviceAction> DeviceAction { get; set; }
        public virtual ICollection<DeviceEvent> DeviceEvent { get; set; }
        public virtual ICollection<EnumDataType> EnumDataType { get; set; }
        public virtual ICollection<DeviceVariable> DeviceVariable { get; set; }
    }
    
    /// <summary>
    /// Variable defined per device type. DataType is an int, and the bool, enum and string detail
    /// navigations are each optional. Nothing in this class ties DataType to which detail is
    /// present. The value of the variable on each device lives in DeviceVariableAssignment.
    /// </summary>
    public class DeviceVariable
    {
        public DeviceVariable()
        {
            this.DeviceVariableAssignment = new HashSet<DeviceVariableAssignment>();
        }
    
        public int ID { get; set; }
        public int DataType { get; set; }
        public string VariableName { get; set; }
        public string DisplayName { get; set; }
        public string Description { get; set; }
        public bool Required { get; set; }
        public bool Editable { get; set; }
        /// <summary>
        /// SortOrder may be null, so ordering by it needs a rule for where nulls go.
        /// </summary>
        public Nullable<int> SortOrder { get; set; }
        public bool ShowInGrid { get; set; }
        public int DeviceTypeID { get; set; }
    
        public virtual BoolDeviceVariable BoolDeviceVariable { get; set; }
        public virtual DeviceType DeviceType { get; set; }
        public virtual ICollection<DeviceVariableAssignment> DeviceVariableAssignment { get; set; }
        public virtual EnumDeviceVariable EnumDeviceVariable { get; set; }
        public virtual StringDeviceVariable StringDeviceVariable { get; set; }
    }
    
    /// <summary>
    /// Value of one variable on one device. Value is a string whatever the variable's DataType, so
    /// bool and enum values are held here in text form.
    /// </summary>
    public class DeviceVariableAssignment
    {
        public int ID { get; set; }
        public int DeviceID { get; set; }
        public int DeviceVariableID { get; set; }
        public string Value { get; set; }
    
        public virtual Device Device { get; set; }
        public virtual DeviceVariable DeviceVariable { get; set; }
    }
    
    /// <summary>
    /// Named set of EnumValue rows. DeviceTypeID is nullable, so a set need not belong to any
    /// device type.
    /// </summary>
    public class EnumDataType
    {
        public EnumDataType()
        {
            this.EnumDeviceVariable = new HashSet<EnumDeviceVariable>();
            this.EnumValue = new HashSet<EnumValue>();
        }
    
        public int ID { get; set; }
        public string Name { get; set; }
        public Nullable<int> DeviceTypeID { get; set; }
    
        public virtual ICollection<EnumDeviceVariable> EnumDeviceVariable { get; set; }
        public virtual ICollection<EnumValue> EnumValue { get; set; }
        public virtual DeviceType DeviceType { get; set; }
    }
    
    /// <summary>
    /// Enum-typed detail of a DeviceVariable. EnumDataTypeID is required, and the variable link is
    /// only the DeviceVariable navigation.
    /// </summary>
    public class EnumDeviceVariable
    {
        public int ID { get; set; }
        public int EnumDataTypeID { get; set; }
        public Nullable<int> DefaultValue { get; set; }
    
        public virtual EnumDataType EnumDataType { get; set; }
        public virtual EnumValue EnumValue { get; set; }
        public virtual DeviceVariable DeviceVariable { get; set; }
    }
    
    /// <summary>
    /// One member of an EnumDataType. It keeps a ValueName apart from a ValueDisplayName, and its
    /// SortOrder may be null.
    /// </summary>
    public class EnumValue
    {
        public EnumValue()
        {
            this.EnumDeviceVariable = new HashSet<EnumDeviceVariable>();
        }
    
        public int ID { get; set; }
        public string ValueName { get; set; }
        public string ValueDisplayName { get; set; }
        public Nullable<int> SortOrder { get; set; }
        public int EnumDataTypeID { get; set; }
    
        public virtual EnumDataType EnumDataType { get; set; }
        public virtual ICollection<EnumDeviceVariable> EnumDeviceVariable { get; set; }
    }
    
    /// <summary>
    /// TransactionID is a non-nullable Guid. JobType and State are bare ints, and JobData is a
    /// single string.
    /// </summary>
    public class Job
    {
        public int ID { get; set; }
        public string ScopeID { get; set; }
        public System.Guid TransactionID { get; set; }
        public string UserName { get; set; }
        public System.DateTime CreationTime { get; set; }
        public int JobType { get; set; }
        public string JobData { get; set; }
        public string CommandAfterSuccessJob { get; set; }
        public string AllocatedResource { get; set; }
        public int State { get; set; }
        public string ThreadID { get; set; }
    }
    
    /// <summary>
    /// Has every field of Job plus Message, but shares no base type or navigation with it. Moving a
    /// job into the archive therefore means copying each property by hand.
    /// </summary>
    public class JobArchive
    {
        public int ID { get; set; }
        public string ScopeID { get; set; }
        public System.Guid TransactionID { get; set; }
        public string UserName { get; set; }
        public System.DateTime CreationTime { get; set; }
        public int JobType { get; set; }
        public string JobData { get; set; }
        public string CommandAfterSuccessJob { get; set; }
        public string AllocatedResource { get; set; }
        public int State { get; set; }
        public string ThreadID { get; set; }
        public string Message { get; set; }
    }
    
    public class Permission
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public int Type { get; set; }
    }
    
    /// <summary>
    /// A profile links one Role through the required RoleID. Its device, software collection and
    /// user groups are many-to-many collections with no join class.
    /// </summary>
    public class Profile
    {
        public Profile()
        {
            this.DeviceGroup = new HashSet<DeviceGroup>();
            this.SoftwareCollectionGroup = new HashSet<SoftwareCollectionGroup>();
            this.UserGroup = new HashSet<UserGroup>();
        }
    
        public int ID { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// A plain string. v_ProfilePermission carries a field of the same name beside permission
        /// names.
        /// </summary>
        public string ADGroupSID { get; set; }
        public string Description { get; set; }
        public bool BuiltIn { get; set; }
        public int RoleID { get; set; }
        public bool StagingDoubleAcknowledge { get; set; }
        /// <summary>
        /// The limit and warning pairs are plain ints. Nothing in this class requires a warning
        /// value to stay below its limit, or either value to be positive.
        /// </summary>
        public int StagingLimit { get; set; }
        public int StagingLimitWarning { get; set; }
        public int SWAssignmentDeviceLimit { get; set; }
        public int SWAssignmentDeviceLimitWarning { get; set; }
        public int SWAssignmentUserLimit { get; set; }
        public int SWAssignmentUserLimitWarning { get; set; }
    
        public virtual Role Role { get; set; }
        public virtual ICollection<DeviceGroup> DeviceGroup { get; set; }
        public virtual ICollection<SoftwareCollectionGroup> SoftwareCollectionGroup { get; set; }
        public virtual ICollection<UserGroup> UserGroup { get; set; }
    }
    
    public class Revision
    {
        public int ID { get; set; }
        /// <summary>
        /// RevisionNumber is a separate column from ID, so the two values can differ.
        /// </summary>
        public System.DateTime Date { get; set; }
        public int RevisionNumber { get; set; }
    }
    
    /// <summary>
    /// Set of permissions a profile grants.
    /// </summary>
    public class Role
    {
        public Role()
        {
            this.Permission = new HashSet<Permission>();
            this.Profile = new HashSet<Profile>();
        }
    
        public int ID { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public bool BuiltIn { get; set; }
    
        /// <summary>
        /// Permission has no collection of roles, so role-to-permission links can only be changed
        /// through this collection.
        /// </summary>
        public virtual ICollection<Permission> Permission { get; set; }
        public virtual ICollection<Profile> Profile { get; set; }
    }
    
    public class RuntimeInfo
    {
        /// <summary>
        /// HostName, Path and Version are plain strings, with ID as the only numeric field.
        /// </summary>
        public int ID { get; set; }
        public string HostName { get; set; }
        public string Path { get; set; }
        public string Version { get; set; }
    }
    
    /// <summary>
    /// Named setting, keyed by Name.
    /// </summary>
    public class Setting
    {
        /// <summary>
        /// Both Name and Value are strings, so any typed setting must be parsed by whoever reads
        /// it.
        /// </summary>
        public string Name { get; set; }
        public string Value { get; set; }
    }
    
    public class SoftwareAssignmentState
    {
        /// <summary>
        /// ResourceID has no navigation property, and ResourceType beside it is a bare int, so code
        /// reading a row must look the resource up itself.
        /// </summary>
        public int ID { get; set; }
        public int ResourceID { get; set; }
        public int ResourceType { get; set; }
        public int SoftwareAction { get; set; }
        public string SoftwareLabel { get; set; }
        public string SoftwareKeyDisplayName { get; set; }
        public string InstallCollectionID { get; set; }
        public string UninstallCollectionID { get; set; }
        public System.Guid SoftwareAssignmentGuid { get; set; }
        public int State { get; set; }
        public string ErrorMessage { get; set; }
        public string ErrorArgument { get; set; }
    }
    
    /// <summary>
    /// Condition of a SoftwareCollectionGroup, reached through the required
    /// SoftwareCollectionGroupID. CollectionType is a bare int that also appears on
    /// SoftwareCollectionType.
    /// </summary>
    public class SoftwareCollectionCondition
    {
        public int ID { get; set; }
        public int SoftwareCollectionGroupID { get; set; }
        public int CollectionType { get; set; }
        public string Pattern { get; set; }
    
        public virtual SoftwareCollectionGroup SoftwareCollectionGroup { get; set; }
    }
    
    public class SoftwareCollectionGroup
    {
        public SoftwareCollectionGroup()
        {
            this.SoftwareCollectionCondition = new HashSet<SoftwareCollectionCondition>();
            this.Profile = new HashSet<Profile>();
        }
    
        public int ID { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
    
        public virtual ICollection<SoftwareCollectionCondition> SoftwareCollectionCondition { get; set; }
        public virtual ICollection<Profile> Profile { get; set; }
    }
    
    /// <summary>
    /// Has no navigation properties. Its tie to groups appears only as an ID in
    /// v_ProfileSoftwareCollectionTypeAccess.
    /// </summary>
    public class SoftwareCollectionType
    {
        public int ID { get; set; }
        public int CollectionType { get; set; }
        public string SoftwareLabel { get; set; }
        public string RegexInstallCollection { get; set; }
        public string RegexUninstallCollection { get; set; }
        public string CorrelationKeys { get; set; }
    }
    
    public class SoftwareDeploymentState
    {
        /// <summary>
        /// Names its device by DeviceName rather than by a Device ID and has no navigation, so
        /// relating it to Device means matching on names.
        /// </summary>
        public int ID { get; set; }
        public string DeviceName { get; set; }
        public Nullable<int> UserResourceID { get; set; }
        public System.DateTime RefreshTime { get; set; }
        /// <summary>
        /// Five counters, one for each outcome. Their total is not stored and must be added up when
        /// needed.
        /// </summary>
        public int NumSuccess { get; set; }
        public int NumInProgress { get; set; }
        public int NumError { get; set; }
        public int NumReqNotMet { get; set; }
        public int NumUnknown { get; set; }
    }
    
    /// <summary>
    /// Per-device staging row with no DeviceID. Like DeviceState, it reaches its device only
    /// through the Device navigation.
    /// </summary>
    public class StagingState
    {
        public int ID { get; set; }
        public int LastState { get; set; }
        public int State { get; set; }
        public string UserName { get; set; }
        public string CollectionID { get; set; }
        public Nullable<bool> DeviceExistsInCollection { get; set; }
        public string ErrorMessage { get; set; }
        public string ErrorArgument { get; set; }
        /// <summary>
        /// The error class, the four timestamps and both bool flags are nullable, so each stays
        /// null until something sets it.
        /// </summary>
        public Nullable<int> ErrorClass { get; set; }
        public Nullable<System.DateTime> WaitingForCollectionMembershipTime { get; set; }
        public Nullable<System.DateTime> ReadyToStageTime { get; set; }
        public Nullable<System.DateTime> SequenceStartTime { get; set; }
        public Nullable<System.DateTime> LatestMessageTime { get; set; }
        public string TaskSequenceName { get; set; }
        public string TaskSequenceID { get; set; }
        public Nullable<bool> ConfirmedManually { get; set; }
    
        public virtual Device Device { get; set; }
    }
    
    /// <summary>
    /// String-typed detail of a DeviceVariable. ValidationPattern and DefaultValue are both text,
    /// and this class does not check one against the other.
    /// </summary>
    public class StringDeviceVariable
    {
        public int ID { get; set; }
        public string ValidationPattern { get; set; }
        public string DefaultValue { get; set; }
    
        public virtual DeviceVariable DeviceVariable { get; set; }
    }
    
    public class User
    {
        /// <summary>
        /// Starts the relation collection empty, so devices can be linked before the user is saved.
        /// </summary>
        public User()
        {
            this.UserDeviceRelation = new HashSet<UserDeviceRelation>();
        }
    
        /// <summary>
        /// User has ResourceID in place of an ID property. UserDeviceRelation.UserResourceID and
        /// v_ProfileUserAccess.UserResourceID hold this value.
        /// </summary>
        public int ResourceID { get; set; }
        public string FullName { get; set; }
        public string UserName { get; set; }
        public string DomainName { get; set; }
        public string UniqueUserName { get; set; }
        public string OUPath { get; set; }
        /// <summary>
        /// A single string, not a collection, so any membership check has to parse it.
        /// </summary>
        public string GroupMembershipNames { get; set; }
    
        public virtual ICollection<UserDeviceRelation> UserDeviceRelation { get; set; }
    }
    
    /// <summary>
    /// Records an action by UserName at Date. ResourceType and the nullable ResourceID name the
    /// target without a navigation, and ActionFailed with ErrorMessage records a failure.
    /// </summary>
    public class UserAction
    {
        public int ID { get; set; }
        public System.DateTime Date { get; set; }
        public string UserName { get; set; }
        public int ActionType { get; set; }
        public bool ActionFailed { get; set; }
        public string ActionText { get; set; }
        public int ResourceType { get; set; }
        public Nullable<int> ResourceID { get; set; }
        public string Data { get; set; }
        public string ErrorMessage { get; set; }
    }
    
    /// <summary>
    /// Rule on a UserGroup through the required UserGroupID. Attribute and Pattern are free
    /// strings.
    /// </summary>
    public class UserCondition
    {
        public int ID { get; set; }
        public int UserGroupID { get; set; }
        public string Attribute { get; set; }
        public string Pattern { get; set; }
    
        public virtual UserGroup UserGroup { get; set; }
    }
    
    /// <summary>
    /// Join between User and Device with no ID of its own. It holds only the pair of keys, and its
    /// two navigations let it be walked from either side.
    /// </summary>
    public class UserDeviceRelation
    {
        public int UserResourceID { get; set; }
        public int DeviceID { get; set; }
    
        public virtual Device Device { get; set; }
        public virtual User User { get; set; }
    }
    
    public class UserGroup
    {
        public UserGroup()
        {
            this.UserCondition = new HashSet<UserCondition>();
            this.Profile = new HashSet<Profile>();
        }
    
        public int ID { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
    
        public virtual ICollection<UserCondition> UserCondition { get; set; }
        public virtual ICollection<Profile> Profile { get; set; }
    }
    
    /// <summary>
    /// Flat shape combining Device fields with state, type and summary values. DeviceVariables,
    /// DeviceGroups and DeviceVariableAssignmentInfos each arrive as a single string, so reading
    /// their contents needs parsing.
    /// </summary>
    public class v_DeviceInfo
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public string MacAddress { get; set; }
        public Nullable<System.Guid> SMBiosGuid { get; set; }
        public System.DateTime CreationTime { get; set; }
        /// <summary>
        /// Here DeviceState and StagingState are ints, not the entity types of the same names found
        /// on Device.
        /// </summary>
        public int DeviceState { get; set; }
        public int DeviceLastState { get; set; }
        public Nullable<int> StagingStateErrorClass { get; set; }
        public int StagingState { get; set; }
        public int DeviceSoftwareDeploymentSummaryState { get; set; }
        public int DeviceSoftwareAssignmentSummaryState { get; set; }
        public int WindowsUpdateStateComplianceValueGlobal { get; set; }
        public int WindowsUpdateStateComplianceValueCompany { get; set; }
        public System.DateTime WindowsUpdateStateRefreshTime { get; set; }
        public int DeviceTypeID { get; set; }
        public string DeviceTypeName { get; set; }
        public string DeviceVariables { get; set; }
        public string DeviceGroups { get; set; }
        public string DeviceVariableAssignmentInfos { get; set; }
    }
    
    public class v_EnumValue
    {
        /// <summary>
        /// Has the same fields as EnumValue plus NumAssignments, which may be null.
        /// </summary>
        public int ID { get; set; }
        public string ValueName { get; set; }
        public string ValueDisplayName { get; set; }
        public Nullable<int> SortOrder { get; set; }
        public int EnumDataTypeID { get; set; }
        public Nullable<int> NumAssignments { get; set; }
    }
    
    /// <summary>
    /// Row pairing a ProfileID with a device group, shown by ID and name, and a condition's fields.
    /// It has no ID property of its own.
    /// </summary>
    public class v_ProfileCondition
    {
        public int ProfileID { get; set; }
        public int DeviceGroupID { get; set; }
        public string DeviceGroupName { get; set; }
        public int ConditionID { get; set; }
        public string Name { get; set; }
        public string Pattern { get; set; }
        public int Type { get; set; }
    }
    
    /// <summary>
    /// This class and the other access classes below hold only IDs and no navigations, so loading
    /// the entities they name takes a second query against the matching sets.
    /// </summary>
    public class v_ProfileDeviceAccess
    {
        public int ProfileID { get; set; }
        public int DeviceGroupID { get; set; }
        public int DeviceID { get; set; }
    }
    
    public class v_ProfileDeviceTypeAccess
    {
        public int ProfileID { get; set; }
        public int DeviceGroupID { get; set; }
        public int DeviceTypeID { get; set; }
    }
    
    public class v_ProfilePermission
    {
        /// <summary>
        /// Pairs a ProfileID and its ADGroupSID with a permission's Name and Type, so a permission
        /// check can match on the group SID without loading Profile or Role.
        /// </summary>
        public int ProfileID { get; set; }
        public string ADGroupSID { get; set; }
        public string Name { get; set; }
        public int Type { get; set; }
    }
    
    public class v_ProfileSoftwareCollectionTypeAccess
    {
        public int ProfileID { get; set; }
        public int SoftwareCollectionGroupID { get; set; }
        public int SoftwareCollectionTypeID { get; set; }
    }
    
    public class v_ProfileUserAccess
    {
        public int ProfileID { get; set; }
        public int UserGroupID { get; set; }
        public int UserResourceID { get; set; }
    }
    
    /// <summary>
    /// Per-device row with no DeviceID, linked through the Device navigation. Its two compliance
    /// values are bare ints beside a RefreshTime.
    /// </summary>
    public class WindowsUpdateState
    {
        public int ID { get; set; }
        public int ComplianceValueGlobal { get; set; }
        public int ComplianceValueCompany { get; set; }
        public System.DateTime RefreshTime { get; set; }
    
        public virtual Device Device { get; set; }
    }
}
