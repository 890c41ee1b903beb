-- Product database of ZenveVik Management on SQLite, revision 144 (the revision ZenveVikServer
-- expects). Makes a new database: tables, link tables, the Revision row, the permission catalogue
-- with the built-in Administrator role and profile, and the v_* views that
-- Model/ZenveVikEntities.ssdl maps. The built-in profile holds the groups All devices, All users
-- and All software collections, which every item meets.
--   sqlite3 zenvevik.db < ZenveVik.sql
-- Link tables (no entity of their own): ProfileDeviceGroup, ProfileUserGroup,
-- ProfileSoftwareCollectionGroup, RolePermission.
-- The access views match group conditions with REGEXP; SQLite has no function behind that
-- operator, the program registers one (SqliteRegexpFunction, through SqliteCommandInterceptor).
-- Text columns compare without regard to case (COLLATE NOCASE), as SQL Server's default collation does.

CREATE TABLE BoolDeviceVariable (
    ID int NOT NULL,
    DefaultValue bit NOT NULL,
    PRIMARY KEY (ID),
    FOREIGN KEY (ID) REFERENCES DeviceVariable (ID) ON DELETE CASCADE
);

CREATE TABLE Condition (
    ID INTEGER PRIMARY KEY AUTOINCREMENT,
    DeviceGroupID int NOT NULL,
    Name nvarchar COLLATE NOCASE,
    Pattern nvarchar COLLATE NOCASE,
    Type int NOT NULL,
    FOREIGN KEY (DeviceGroupID) REFERENCES DeviceGroup (ID) ON DELETE CASCADE
);

CREATE TABLE Device (
    ID INTEGER PRIMARY KEY AUTOINCREMENT,
    Name nvarchar COLLATE NOCASE,
    MacAddress nvarchar COLLATE NOCASE,
    SMBiosGuid uniqueidentifier,
    CreationTime datetime NOT NULL,
    DeviceTypeID int NOT NULL,
    FOREIGN KEY (DeviceTypeID) REFERENCES DeviceType (ID)
);

CREATE TABLE DeviceAction (
    ID INTEGER PRIMARY KEY AUTOINCREMENT,
    Name nvarchar COLLATE NOCASE,
    Command nvarchar COLLATE NOCASE,
    Context int NOT NULL,
    Timeout bigint,
    BuiltIn bit NOT NULL,
    GroupName nvarchar COLLATE NOCASE,
    DeviceTypeID int,
    FOREIGN KEY (DeviceTypeID) REFERENCES DeviceType (ID)
);

CREATE TABLE DeviceActionOutput (
    ID INTEGER PRIMARY KEY AUTOINCREMENT,
    DeviceActionResultID int NOT NULL,
    Type int NOT NULL,
    Data nvarchar COLLATE NOCASE,
    FOREIGN KEY (DeviceActionResultID) REFERENCES DeviceActionResult (ID)
);

CREATE TABLE DeviceActionResult (
    ID INTEGER PRIMARY KEY AUTOINCREMENT,
    DeviceActionID int NOT NULL,
    DeviceID int NOT NULL,
    UserName nvarchar COLLATE NOCASE,
    Command nvarchar COLLATE NOCASE,
    Timeout int NOT NULL,
    State int NOT NULL,
    ErrorMessage nvarchar COLLATE NOCASE,
    StartTime datetime,
    ExitTime datetime,
    ExitCode int,
    FOREIGN KEY (DeviceActionID) REFERENCES DeviceAction (ID),
    FOREIGN KEY (DeviceID) REFERENCES Device (ID)
);

CREATE TABLE DeviceEvent (
    ID INTEGER PRIMARY KEY AUTOINCREMENT,
    DeviceTypeID int NOT NULL,
    TriggerType int NOT NULL,
    Command nvarchar COLLATE NOCASE,
    FOREIGN KEY (DeviceTypeID) REFERENCES DeviceType (ID)
);

CREATE TABLE DeviceGroup (
    ID INTEGER PRIMARY KEY AUTOINCREMENT,
    Name nvarchar COLLATE NOCASE,
    Description nvarchar COLLATE NOCASE
);

CREATE TABLE DeviceState (
    ID int NOT NULL,
    LastState int NOT NULL,
    State int NOT NULL,
    NumOpenUpdateRequests int NOT NULL,
    NumUpdateRequestsFailed int NOT NULL,
    StageDeviceAfterCreation bit NOT NULL,
    ErrorType int,
    ErrorArgument nvarchar COLLATE NOCASE,
    RefreshTime datetime NOT NULL,
    PRIMARY KEY (ID),
    FOREIGN KEY (ID) REFERENCES Device (ID) ON DELETE CASCADE
);

CREATE TABLE DeviceType (
    ID INTEGER PRIMARY KEY AUTOINCREMENT,
    Name nvarchar COLLATE NOCASE,
    DeviceNameValidationPattern nvarchar COLLATE NOCASE,
    CollectionID nvarchar COLLATE NOCASE,
    CreationTime datetime NOT NULL
);

CREATE TABLE DeviceVariable (
    ID INTEGER PRIMARY KEY AUTOINCREMENT,
    DataType int NOT NULL,
    VariableName nvarchar COLLATE NOCASE,
    DisplayName nvarchar COLLATE NOCASE,
    Description nvarchar COLLATE NOCASE,
    Required bit NOT NULL,
    Editable bit NOT NULL,
    SortOrder int,
    ShowInGrid bit NOT NULL,
    DeviceTypeID int NOT NULL,
    FOREIGN KEY (DeviceTypeID) REFERENCES DeviceType (ID)
);

CREATE TABLE DeviceVariableAssignment (
    ID INTEGER PRIMARY KEY AUTOINCREMENT,
    DeviceID int NOT NULL,
    DeviceVariableID int NOT NULL,
    Value nvarchar COLLATE NOCASE,
    FOREIGN KEY (DeviceID) REFERENCES Device (ID) ON DELETE CASCADE,
    FOREIGN KEY (DeviceVariableID) REFERENCES DeviceVariable (ID) ON DELETE CASCADE
);

CREATE TABLE EnumDataType (
    ID INTEGER PRIMARY KEY AUTOINCREMENT,
    Name nvarchar COLLATE NOCASE,
    DeviceTypeID int,
    FOREIGN KEY (DeviceTypeID) REFERENCES DeviceType (ID)
);

CREATE TABLE EnumDeviceVariable (
    ID int NOT NULL,
    EnumDataTypeID int NOT NULL,
    DefaultValue int,
    PRIMARY KEY (ID),
    FOREIGN KEY (ID) REFERENCES DeviceVariable (ID) ON DELETE CASCADE,
    FOREIGN KEY (EnumDataTypeID) REFERENCES EnumDataType (ID),
    FOREIGN KEY (DefaultValue) REFERENCES EnumValue (ID)
);

CREATE TABLE EnumValue (
    ID INTEGER PRIMARY KEY AUTOINCREMENT,
    ValueName nvarchar COLLATE NOCASE,
    ValueDisplayName nvarchar COLLATE NOCASE,
    SortOrder int,
    EnumDataTypeID int NOT NULL,
    FOREIGN KEY (EnumDataTypeID) REFERENCES EnumDataType (ID) ON DELETE CASCADE
);

CREATE TABLE Job (
    ID INTEGER PRIMARY KEY AUTOINCREMENT,
    ScopeID nvarchar COLLATE NOCASE,
    TransactionID uniqueidentifier NOT NULL,
    UserName nvarchar COLLATE NOCASE,
    CreationTime datetime NOT NULL,
    JobType int NOT NULL,
    JobData nvarchar COLLATE NOCASE,
    CommandAfterSuccessJob nvarchar COLLATE NOCASE,
    AllocatedResource nvarchar COLLATE NOCASE,
    State int NOT NULL,
    ThreadID nvarchar COLLATE NOCASE
);

CREATE TABLE JobArchive (
    ID int NOT NULL,
    ScopeID nvarchar COLLATE NOCASE,
    TransactionID uniqueidentifier NOT NULL,
    UserName nvarchar COLLATE NOCASE,
    CreationTime datetime NOT NULL,
    JobType int NOT NULL,
    JobData nvarchar COLLATE NOCASE,
    CommandAfterSuccessJob nvarchar COLLATE NOCASE,
    AllocatedResource nvarchar COLLATE NOCASE,
    State int NOT NULL,
    ThreadID nvarchar COLLATE NOCASE,
    Message nvarchar COLLATE NOCASE,
    PRIMARY KEY (ID)
);

CREATE TABLE Permission (
    ID INTEGER PRIMARY KEY AUTOINCREMENT,
    Name nvarchar COLLATE NOCASE,
    Description nvarchar COLLATE NOCASE,
    Type int NOT NULL
);

CREATE TABLE Profile (
    ID INTEGER PRIMARY KEY AUTOINCREMENT,
    Name nvarchar COLLATE NOCASE,
    ADGroupSID nvarchar COLLATE NOCASE,
    Description nvarchar COLLATE NOCASE,
    BuiltIn bit NOT NULL,
    RoleID int NOT NULL,
    StagingDoubleAcknowledge bit NOT NULL,
    StagingLimit int NOT NULL,
    StagingLimitWarning int NOT NULL,
    SWAssignmentDeviceLimit int NOT NULL,
    SWAssignmentDeviceLimitWarning int NOT NULL,
    SWAssignmentUserLimit int NOT NULL,
    SWAssignmentUserLimitWarning int NOT NULL,
    FOREIGN KEY (RoleID) REFERENCES Role (ID)
);

CREATE TABLE Revision (
    ID INTEGER PRIMARY KEY AUTOINCREMENT,
    Date datetime NOT NULL,
    RevisionNumber int NOT NULL
);

CREATE TABLE Role (
    ID INTEGER PRIMARY KEY AUTOINCREMENT,
    Name nvarchar COLLATE NOCASE,
    Description nvarchar COLLATE NOCASE,
    BuiltIn bit NOT NULL
);

CREATE TABLE RuntimeInfo (
    ID INTEGER PRIMARY KEY AUTOINCREMENT,
    HostName nvarchar COLLATE NOCASE,
    Path nvarchar COLLATE NOCASE,
    Version nvarchar COLLATE NOCASE
);

CREATE TABLE Setting (
    Name nvarchar COLLATE NOCASE NOT NULL,
    Value nvarchar COLLATE NOCASE,
    PRIMARY KEY (Name)
);

CREATE TABLE SoftwareAssignmentState (
    ID INTEGER PRIMARY KEY AUTOINCREMENT,
    ResourceID int NOT NULL,
    ResourceType int NOT NULL,
    SoftwareAction int NOT NULL,
    SoftwareLabel nvarchar COLLATE NOCASE,
    SoftwareKeyDisplayName nvarchar COLLATE NOCASE,
    InstallCollectionID nvarchar COLLATE NOCASE,
    UninstallCollectionID nvarchar COLLATE NOCASE,
    SoftwareAssignmentGuid uniqueidentifier NOT NULL,
    State int NOT NULL,
    ErrorMessage nvarchar COLLATE NOCASE,
    ErrorArgument nvarchar COLLATE NOCASE
);

CREATE TABLE SoftwareCollectionCondition (
    ID INTEGER PRIMARY KEY AUTOINCREMENT,
    SoftwareCollectionGroupID int NOT NULL,
    CollectionType int NOT NULL,
    Pattern nvarchar COLLATE NOCASE,
    FOREIGN KEY (SoftwareCollectionGroupID) REFERENCES SoftwareCollectionGroup (ID) ON DELETE CASCADE
);

CREATE TABLE SoftwareCollectionGroup (
    ID INTEGER PRIMARY KEY AUTOINCREMENT,
    Name nvarchar COLLATE NOCASE,
    Description nvarchar COLLATE NOCASE
);

CREATE TABLE SoftwareCollectionType (
    ID INTEGER PRIMARY KEY AUTOINCREMENT,
    CollectionType int NOT NULL,
    SoftwareLabel nvarchar COLLATE NOCASE,
    RegexInstallCollection nvarchar COLLATE NOCASE,
    RegexUninstallCollection nvarchar COLLATE NOCASE,
    CorrelationKeys nvarchar COLLATE NOCASE
);

CREATE TABLE SoftwareDeploymentState (
    ID INTEGER PRIMARY KEY AUTOINCREMENT,
    DeviceName nvarchar COLLATE NOCASE,
    UserResourceID int,
    RefreshTime datetime NOT NULL,
    NumSuccess int NOT NULL,
    NumInProgress int NOT NULL,
    NumError int NOT NULL,
    NumReqNotMet int NOT NULL,
    NumUnknown int NOT NULL
);

CREATE TABLE StagingState (
    ID int NOT NULL,
    LastState int NOT NULL,
    State int NOT NULL,
    UserName nvarchar COLLATE NOCASE,
    CollectionID nvarchar COLLATE NOCASE,
    DeviceExistsInCollection bit,
    ErrorMessage nvarchar COLLATE NOCASE,
    ErrorArgument nvarchar COLLATE NOCASE,
    ErrorClass int,
    WaitingForCollectionMembershipTime datetime,
    ReadyToStageTime datetime,
    SequenceStartTime datetime,
    LatestMessageTime datetime,
    TaskSequenceName nvarchar COLLATE NOCASE,
    TaskSequenceID nvarchar COLLATE NOCASE,
    ConfirmedManually bit,
    PRIMARY KEY (ID),
    FOREIGN KEY (ID) REFERENCES Device (ID) ON DELETE CASCADE
);

CREATE TABLE StringDeviceVariable (
    ID int NOT NULL,
    ValidationPattern nvarchar COLLATE NOCASE,
    DefaultValue nvarchar COLLATE NOCASE,
    PRIMARY KEY (ID),
    FOREIGN KEY (ID) REFERENCES DeviceVariable (ID) ON DELETE CASCADE
);

CREATE TABLE "User" (
    ResourceID int NOT NULL,
    FullName nvarchar COLLATE NOCASE,
    UserName nvarchar COLLATE NOCASE,
    DomainName nvarchar COLLATE NOCASE,
    UniqueUserName nvarchar COLLATE NOCASE,
    OUPath nvarchar COLLATE NOCASE,
    GroupMembershipNames nvarchar COLLATE NOCASE,
    PRIMARY KEY (ResourceID)
);

CREATE TABLE UserAction (
    ID INTEGER PRIMARY KEY AUTOINCREMENT,
    Date datetime NOT NULL,
    UserName nvarchar COLLATE NOCASE,
    ActionType int NOT NULL,
    ActionFailed bit NOT NULL,
    ActionText nvarchar COLLATE NOCASE,
    ResourceType int NOT NULL,
    ResourceID int,
    Data nvarchar COLLATE NOCASE,
    ErrorMessage nvarchar COLLATE NOCASE
);

CREATE TABLE UserCondition (
    ID INTEGER PRIMARY KEY AUTOINCREMENT,
    UserGroupID int NOT NULL,
    Attribute nvarchar COLLATE NOCASE,
    Pattern nvarchar COLLATE NOCASE,
    FOREIGN KEY (UserGroupID) REFERENCES UserGroup (ID) ON DELETE CASCADE
);

CREATE TABLE UserDeviceRelation (
    UserResourceID int NOT NULL,
    DeviceID int NOT NULL,
    PRIMARY KEY (UserResourceID, DeviceID),
    FOREIGN KEY (DeviceID) REFERENCES Device (ID) ON DELETE CASCADE,
    FOREIGN KEY (UserResourceID) REFERENCES User (ResourceID) ON DELETE CASCADE
);

CREATE TABLE UserGroup (
    ID INTEGER PRIMARY KEY AUTOINCREMENT,
    Name nvarchar COLLATE NOCASE,
    Description nvarchar COLLATE NOCASE
);

CREATE TABLE WindowsUpdateState (
    ID int NOT NULL,
    ComplianceValueGlobal int NOT NULL,
    ComplianceValueCompany int NOT NULL,
    RefreshTime datetime NOT NULL,
    PRIMARY KEY (ID),
    FOREIGN KEY (ID) REFERENCES Device (ID) ON DELETE CASCADE
);

CREATE TABLE ProfileDeviceGroup (
    ProfileID int NOT NULL,
    DeviceGroupID int NOT NULL,
    PRIMARY KEY (ProfileID, DeviceGroupID),
    FOREIGN KEY (ProfileID) REFERENCES Profile (ID) ON DELETE CASCADE,
    FOREIGN KEY (DeviceGroupID) REFERENCES DeviceGroup (ID) ON DELETE CASCADE
);

CREATE TABLE ProfileUserGroup (
    ProfileID int NOT NULL,
    UserGroupID int NOT NULL,
    PRIMARY KEY (ProfileID, UserGroupID),
    FOREIGN KEY (ProfileID) REFERENCES Profile (ID) ON DELETE CASCADE,
    FOREIGN KEY (UserGroupID) REFERENCES UserGroup (ID) ON DELETE CASCADE
);

CREATE TABLE ProfileSoftwareCollectionGroup (
    ProfileID int NOT NULL,
    SoftwareCollectionGroupID int NOT NULL,
    PRIMARY KEY (ProfileID, SoftwareCollectionGroupID),
    FOREIGN KEY (ProfileID) REFERENCES Profile (ID) ON DELETE CASCADE,
    FOREIGN KEY (SoftwareCollectionGroupID) REFERENCES SoftwareCollectionGroup (ID) ON DELETE CASCADE
);

CREATE TABLE RolePermission (
    RoleID int NOT NULL,
    PermissionID int NOT NULL,
    PRIMARY KEY (RoleID, PermissionID),
    FOREIGN KEY (RoleID) REFERENCES Role (ID) ON DELETE CASCADE,
    FOREIGN KEY (PermissionID) REFERENCES Permission (ID) ON DELETE CASCADE
);

INSERT INTO Revision (Date, RevisionNumber) VALUES (CURRENT_TIMESTAMP, 144);

-- What the product holds after installation: the permission catalogue, the built-in role
-- Administrator with every permission, and its built-in profile for the built-in Administrators
-- group (the Free edition reads its permissions only from that profile). Service permissions (Type
-- 1) are named as the Action of each operation of IWcfDaemon, web console permissions (Type 2) as
-- its controllers map them. The profile's limits are those the Free edition uses when it finds no
-- profile (0 = no limit).
-- The profile reaches every device, device type, user and software collection type through one
-- group of each kind whose condition every item meets: a device name, a user's UniqueUserName and
-- a software label of either collection type (flags 3) matching '.*'; the built-in profile can't be
-- changed, so these groups ship with it.
INSERT INTO Permission (Name, Type) VALUES
('GetServerState', 1), ('GetLicenseInfo', 1), ('GetVersionInfo', 1), ('ListJobs', 1),
('ListArchivedJobs', 1), ('StartWorkerThreadPool', 1), ('StopWorkerThreadPool', 1),
('GetWorkerThreadPoolInfo', 1), ('ExecDeviceAction', 1), ('GetDeviceActionResult', 1),
('ExpandDeviceEnvironmentVariables', 1), ('RegisterDeviceClientActionCommand', 1),
('GetDeviceClientActionCommand', 1), ('GetAccessControlData', 1),
('ListSoftwareCollectionGroupInfos', 1), ('GetSoftwareCollectionGroup', 1),
('AddSoftwareCollectionGroup', 1), ('UpdateSoftwareCollectionGroup', 1),
('DeleteSoftwareCollectionGroup', 1), ('ListPermissions', 1), ('ListRoleInfos', 1), ('GetRole', 1),
('AddRole', 1), ('UpdateRole', 1), ('DeleteRole', 1), ('ListProfiles', 1),
('GetAuthorizedProfileCollection', 1), ('GetProfile', 1), ('AddProfile', 1), ('UpdateProfile', 1),
('DeleteProfile', 1), ('ListUserGroupInfos', 1), ('GetUserGroup', 1), ('AddUserGroup', 1),
('UpdateUserGroup', 1), ('DeleteUserGroup', 1), ('ListDeviceGroupInfos', 1), ('GetDeviceGroup', 1),
('AddDeviceGroup', 1), ('UpdateDeviceGroup', 1), ('DeleteDeviceGroup', 1), ('ListUsers', 1),
('ListUsersNew', 1), ('ListUserInfos', 1), ('ListUserInfosNew', 1), ('GetUser', 1),
('UpdateUser', 1), ('PublishImportDeviceTemplate', 1), ('ReadImportDeviceFile', 1),
('ImportDevices', 1), ('GetImportDeviceHandle', 1), ('GetStagingState', 1),
('ListStagingSequenceSteps', 1), ('StageDevices', 1), ('ConfirmStagingStates', 1),
('GetWindowsUpdateComplianceInfo', 1), ('GetWindowsUpdateSummaryState', 1),
('GetWindowsUpdateComplianceData', 1), ('GetWindowsUpdateScanData', 1),
('ListWindowsUpdateDataItems', 1), ('GetSoftwareState', 1), ('UpdateSoftwareCollections', 1),
('ListUserDeviceRelations', 1), ('ListSoftwareDeploymentStates', 1),
('ListSoftwareDeploymentDTStates', 1), ('ListIncompleteSoftwareAssignmentStates', 1),
('DeleteSoftwareAssignmentState', 1), ('ResetSoftwareAssignmentState', 1),
('ListSoftwareCollectionTypes', 1), ('GetSoftwareCollectionType', 1),
('AddSoftwareCollectionType', 1), ('UpdateSoftwareCollectionType', 1),
('DeleteSoftwareCollectionType', 1), ('ListSoftwareCollectionInfos', 1), ('ListDeviceInfos', 1),
('ListDeviceInfosNew', 1), ('GetDevice', 1), ('CreateDeviceTemplate', 1), ('AddDevice', 1),
('UpdateDevice', 1), ('DeleteDevice', 1), ('CopyDevice', 1), ('ReplaceDevice', 1),
('ApplyDeviceConfig', 1), ('ModifyDeviceMacGuid', 1), ('ListAvailableDeviceInfos', 1),
('GetAvailableDevice', 1), ('GetDeviceState', 1), ('ListStatusViewerMessages', 1),
('SynchronizeDevices', 1), ('ListDeviceGroupComplianceValuesForDevice', 1),
('ListDeviceTypeInfos', 1), ('GetDeviceType', 1), ('CreateDeviceTypeTemplate', 1),
('AddDeviceType', 1), ('UpdateDeviceType', 1), ('DeleteDeviceType', 1), ('GetDeviceTypeAnalysis', 1),
('ListDeviceGroupComplianceValuesForDeviceType', 1),
('ArchivedJob_Index', 2), ('AvailableDevice_Index', 2), ('DeviceGroup_Add', 2),
('DeviceGroup_Delete', 2), ('DeviceGroup_Edit', 2), ('DeviceGroup_Index', 2), ('DeviceType_Add', 2),
('DeviceType_Copy', 2), ('DeviceType_Delete', 2), ('DeviceType_Edit', 2), ('DeviceType_Index', 2),
('Device_Add', 2), ('Device_ApplyConfig', 2), ('Device_ConfirmStagingState', 2), ('Device_Copy', 2),
('Device_Delete', 2), ('Device_Edit', 2), ('Device_Index', 2), ('Device_InstallSoftware', 2),
('Device_Replace', 2), ('Device_RunDeviceActions', 2), ('Device_Stage', 2),
('Device_StatusViewer', 2), ('Device_Sync', 2), ('Device_UninstallSoftware', 2), ('Home_Index', 2),
('ImportDevice_CreateTemplate', 2), ('ImportDevice_Import', 2), ('ImportDevice_Index', 2),
('Job_Index', 2), ('Job_StartQueue', 2), ('Job_StopQueue', 2), ('Profile_Add', 2),
('Profile_Delete', 2), ('Profile_Edit', 2), ('Profile_Index', 2), ('SoftwareCollectionGroup_Add', 2),
('SoftwareCollectionGroup_Delete', 2), ('SoftwareCollectionGroup_Edit', 2),
('SoftwareCollectionGroup_Index', 2), ('SoftwareCollectionType_Add', 2),
('SoftwareCollectionType_Delete', 2), ('SoftwareCollectionType_Edit', 2),
('SoftwareCollectionType_Index', 2), ('UserGroup_Add', 2), ('UserGroup_Delete', 2),
('UserGroup_Edit', 2), ('UserGroup_Index', 2), ('UserPermission_Index', 2), ('User_Edit', 2),
('User_Index', 2), ('User_InstallSoftware', 2), ('User_UninstallSoftware', 2);
INSERT INTO Role (Name, BuiltIn) VALUES ('Administrator', 1);
INSERT INTO RolePermission (RoleID, PermissionID) SELECT r.ID, p.ID FROM Role r CROSS JOIN Permission p WHERE r.Name = 'Administrator';
INSERT INTO Profile (Name, ADGroupSID, BuiltIn, RoleID, StagingDoubleAcknowledge, StagingLimit, StagingLimitWarning,
    SWAssignmentDeviceLimit, SWAssignmentDeviceLimitWarning, SWAssignmentUserLimit, SWAssignmentUserLimitWarning)
SELECT 'Administrators', 'S-1-5-32-544', 1, ID, 1, 0, 5, 0, 10, 0, 10 FROM Role WHERE Name = 'Administrator';
INSERT INTO DeviceGroup (Name) VALUES ('All devices');
INSERT INTO Condition (DeviceGroupID, Pattern, Type) SELECT ID, '.*', 5 FROM DeviceGroup WHERE Name = 'All devices';
INSERT INTO UserGroup (Name) VALUES ('All users');
INSERT INTO UserCondition (UserGroupID, Attribute, Pattern) SELECT ID, 'UniqueUserName', '.*' FROM UserGroup WHERE Name = 'All users';
INSERT INTO SoftwareCollectionGroup (Name) VALUES ('All software collections');
INSERT INTO SoftwareCollectionCondition (SoftwareCollectionGroupID, CollectionType, Pattern)
SELECT ID, 3, '.*' FROM SoftwareCollectionGroup WHERE Name = 'All software collections';
INSERT INTO ProfileDeviceGroup (ProfileID, DeviceGroupID) SELECT p.ID, g.ID FROM Profile p CROSS JOIN DeviceGroup g WHERE p.Name = 'Administrators' AND g.Name = 'All devices';
INSERT INTO ProfileUserGroup (ProfileID, UserGroupID) SELECT p.ID, g.ID FROM Profile p CROSS JOIN UserGroup g WHERE p.Name = 'Administrators' AND g.Name = 'All users';
INSERT INTO ProfileSoftwareCollectionGroup (ProfileID, SoftwareCollectionGroupID)
SELECT p.ID, g.ID FROM Profile p CROSS JOIN SoftwareCollectionGroup g WHERE p.Name = 'Administrators' AND g.Name = 'All software collections';

-- Group membership. A group reaches an item when the group has conditions and every one of them
-- holds for the item (patterns: case-insensitive .NET regular expressions, unanchored). A group
-- without conditions reaches nothing.

-- Device conditions by Type: 4 = device variable (Name) whose assigned value matches, a missing
-- value counting as ''; 5 = device name; 6 = device type name.
CREATE VIEW v_DeviceGroupMember AS
SELECT g.ID AS DeviceGroupID, d.ID AS DeviceID
FROM DeviceGroup g
CROSS JOIN Device d
JOIN DeviceType t ON t.ID = d.DeviceTypeID
WHERE EXISTS (SELECT 1 FROM Condition c WHERE c.DeviceGroupID = g.ID)
AND NOT EXISTS (
    SELECT 1 FROM Condition c
    WHERE c.DeviceGroupID = g.ID
    AND NOT CASE c.Type
        WHEN 4 THEN EXISTS (
            SELECT 1 FROM DeviceVariableAssignment a
            JOIN DeviceVariable v ON v.ID = a.DeviceVariableID
            WHERE a.DeviceID = d.ID AND v.VariableName = c.Name COLLATE NOCASE
            AND COALESCE(a.Value, '') REGEXP c.Pattern)
        WHEN 5 THEN COALESCE(d.Name REGEXP c.Pattern, 0)
        WHEN 6 THEN COALESCE(t.Name REGEXP c.Pattern, 0)
        ELSE 1
    END);

-- A device type has no values: a variable condition holds when the type defines the variable, a
-- device name condition does not apply.
CREATE VIEW v_DeviceTypeGroupMember AS
SELECT g.ID AS DeviceGroupID, t.ID AS DeviceTypeID
FROM DeviceGroup g
CROSS JOIN DeviceType t
WHERE EXISTS (SELECT 1 FROM Condition c WHERE c.DeviceGroupID = g.ID)
AND NOT EXISTS (
    SELECT 1 FROM Condition c
    WHERE c.DeviceGroupID = g.ID
    AND NOT CASE c.Type
        WHEN 4 THEN EXISTS (
            SELECT 1 FROM DeviceVariable v
            WHERE v.DeviceTypeID = t.ID AND v.VariableName = c.Name COLLATE NOCASE)
        WHEN 6 THEN COALESCE(t.Name REGEXP c.Pattern, 0)
        ELSE 1
    END);

-- A user condition's Attribute names a User column (case-insensitive); an unknown attribute or a
-- NULL value does not match.
CREATE VIEW v_UserGroupMember AS
SELECT g.ID AS UserGroupID, u.ResourceID AS UserResourceID
FROM UserGroup g
CROSS JOIN "User" u
WHERE EXISTS (SELECT 1 FROM UserCondition c WHERE c.UserGroupID = g.ID)
AND NOT EXISTS (
    SELECT 1 FROM UserCondition c
    WHERE c.UserGroupID = g.ID
    AND NOT COALESCE(CASE lower(c.Attribute)
        WHEN 'fullname' THEN u.FullName
        WHEN 'username' THEN u.UserName
        WHEN 'domainname' THEN u.DomainName
        WHEN 'uniqueusername' THEN u.UniqueUserName
        WHEN 'oupath' THEN u.OUPath
        WHEN 'groupmembershipnames' THEN u.GroupMembershipNames
    END REGEXP c.Pattern, 0));

-- A software collection condition holds for a type of the same collection type (flags) whose
-- software label matches.
CREATE VIEW v_SoftwareCollectionGroupMember AS
SELECT g.ID AS SoftwareCollectionGroupID, t.ID AS SoftwareCollectionTypeID
FROM SoftwareCollectionGroup g
CROSS JOIN SoftwareCollectionType t
WHERE EXISTS (SELECT 1 FROM SoftwareCollectionCondition c WHERE c.SoftwareCollectionGroupID = g.ID)
AND NOT EXISTS (
    SELECT 1 FROM SoftwareCollectionCondition c
    WHERE c.SoftwareCollectionGroupID = g.ID
    AND NOT ((c.CollectionType & t.CollectionType) <> 0 AND COALESCE(t.SoftwareLabel REGEXP c.Pattern, 0)));

-- What each profile reaches through its groups.
CREATE VIEW v_ProfileDeviceAccess AS
SELECT pg.ProfileID, m.DeviceGroupID, m.DeviceID
FROM ProfileDeviceGroup pg
JOIN v_DeviceGroupMember m ON m.DeviceGroupID = pg.DeviceGroupID;

CREATE VIEW v_ProfileDeviceTypeAccess AS
SELECT pg.ProfileID, m.DeviceGroupID, m.DeviceTypeID
FROM ProfileDeviceGroup pg
JOIN v_DeviceTypeGroupMember m ON m.DeviceGroupID = pg.DeviceGroupID;

CREATE VIEW v_ProfileUserAccess AS
SELECT pg.ProfileID, m.UserGroupID, m.UserResourceID
FROM ProfileUserGroup pg
JOIN v_UserGroupMember m ON m.UserGroupID = pg.UserGroupID;

CREATE VIEW v_ProfileSoftwareCollectionTypeAccess AS
SELECT pg.ProfileID, m.SoftwareCollectionGroupID, m.SoftwareCollectionTypeID
FROM ProfileSoftwareCollectionGroup pg
JOIN v_SoftwareCollectionGroupMember m ON m.SoftwareCollectionGroupID = pg.SoftwareCollectionGroupID;

CREATE VIEW v_ProfileCondition AS
SELECT pg.ProfileID, g.ID AS DeviceGroupID, g.Name AS DeviceGroupName, c.ID AS ConditionID, c.Name, c.Pattern, c.Type
FROM ProfileDeviceGroup pg
JOIN DeviceGroup g ON g.ID = pg.DeviceGroupID
JOIN Condition c ON c.DeviceGroupID = g.ID;

CREATE VIEW v_ProfilePermission AS
SELECT p.ID AS ProfileID, p.ADGroupSID, pe.Name, pe.Type
FROM Profile p
JOIN RolePermission rp ON rp.RoleID = p.RoleID
JOIN Permission pe ON pe.ID = rp.PermissionID;

-- NumAssignments: device variable assignments of an enum variable of the value's type that hold
-- the value's name.
CREATE VIEW v_EnumValue AS
SELECT ev.ID, ev.ValueName, ev.ValueDisplayName, ev.SortOrder, ev.EnumDataTypeID,
    (SELECT COUNT(*) FROM DeviceVariableAssignment a
     JOIN EnumDeviceVariable edv ON edv.ID = a.DeviceVariableID
     WHERE edv.EnumDataTypeID = ev.EnumDataTypeID AND a.Value = ev.ValueName) AS NumAssignments
FROM EnumValue ev;

-- One row per device. Missing state rows read as state 0. Software summary states
-- (SoftwareSummaryState): 2 = Error, 1 = InProgress, 0 = Success; deployment from the device's
-- SoftwareDeploymentState rows, assignment from its open SoftwareAssignmentState rows (ResourceType
-- 0 = device; State 1 = error, 0 = pending).
-- DeviceVariables: the assigned values, tab-separated. DeviceGroups: names of the device groups
-- the device is in, tab-separated. DeviceVariableAssignmentInfos: one line per assignment
-- (newline-separated), "id<TAB>variableid<TAB>variablename<TAB>displayname<TAB>value<TAB>sortorder<TAB>showingrid",
-- the variable named Model first.
CREATE VIEW v_DeviceInfo AS
SELECT d.ID, d.Name, d.MacAddress, d.SMBiosGuid, d.CreationTime,
    COALESCE(ds.State, 0) AS DeviceState,
    COALESCE(ds.LastState, 0) AS DeviceLastState,
    ss.ErrorClass AS StagingStateErrorClass,
    COALESCE(ss.State, 0) AS StagingState,
    (SELECT CASE WHEN SUM(x.NumError) > 0 THEN 2 WHEN SUM(x.NumInProgress) > 0 THEN 1 ELSE 0 END
     FROM SoftwareDeploymentState x
     WHERE x.DeviceName = d.Name AND x.UserResourceID IS NULL) AS DeviceSoftwareDeploymentSummaryState,
    (SELECT CASE WHEN SUM(x.State = 1) > 0 THEN 2 WHEN COUNT(*) > 0 THEN 1 ELSE 0 END
     FROM SoftwareAssignmentState x
     WHERE x.ResourceType = 0 AND x.ResourceID = d.ID) AS DeviceSoftwareAssignmentSummaryState,
    COALESCE(w.ComplianceValueGlobal, 0) AS WindowsUpdateStateComplianceValueGlobal,
    COALESCE(w.ComplianceValueCompany, 0) AS WindowsUpdateStateComplianceValueCompany,
    COALESCE(w.RefreshTime, '0001-01-01 00:00:00') AS WindowsUpdateStateRefreshTime,
    d.DeviceTypeID,
    t.Name AS DeviceTypeName,
    COALESCE((SELECT group_concat(a.Value, char(9))
              FROM DeviceVariableAssignment a
              WHERE a.DeviceID = d.ID AND a.Value <> ''), '') AS DeviceVariables,
    COALESCE((SELECT group_concat(g.Name, char(9))
              FROM v_DeviceGroupMember m
              JOIN DeviceGroup g ON g.ID = m.DeviceGroupID
              WHERE m.DeviceID = d.ID), '') AS DeviceGroups,
    (SELECT group_concat(x.Line, char(10))
     FROM (SELECT a.ID || char(9) || v.ID || char(9) || v.VariableName || char(9) || COALESCE(v.DisplayName, '')
                  || char(9) || COALESCE(a.Value, '') || char(9) || COALESCE(v.SortOrder, 0) || char(9) || CAST(v.ShowInGrid AS int) AS Line
           FROM DeviceVariableAssignment a
           JOIN DeviceVariable v ON v.ID = a.DeviceVariableID
           WHERE a.DeviceID = d.ID
           ORDER BY v.VariableName <> 'Model', v.SortOrder, v.ID) x) AS DeviceVariableAssignmentInfos
FROM Device d
JOIN DeviceType t ON t.ID = d.DeviceTypeID
LEFT JOIN DeviceState ds ON ds.ID = d.ID
LEFT JOIN StagingState ss ON ss.ID = d.ID
LEFT JOIN WindowsUpdateState w ON w.ID = d.ID;
