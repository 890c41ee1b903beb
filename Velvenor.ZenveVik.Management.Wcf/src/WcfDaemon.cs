using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.ServiceModel;
using Velvenor.ZenveVik.Management.Common;
using Velvenor.ZenveVik.Management.Common.DeviceActions;
using Velvenor.ZenveVik.Management.Common.DeviceImporting;
using Velvenor.ZenveVik.Management.Common.DeviceTypes;
using Velvenor.ZenveVik.Management.Common.Devices;
using Velvenor.ZenveVik.Management.Common.Jobs;
using Velvenor.ZenveVik.Management.Common.Licensing;
using Velvenor.ZenveVik.Management.Common.Permissions;
using Velvenor.ZenveVik.Management.Common.Runtime;
using Velvenor.ZenveVik.Management.Common.Software;
using Velvenor.ZenveVik.Management.Common.Staging;
using Velvenor.ZenveVik.Management.Common.Users;
using Velvenor.ZenveVik.Management.Common.WindowsUpdates;

namespace Velvenor.ZenveVik.Management.Wcf
{
    /// <summary>
    /// The service instance a ServiceHost serves: forwards every operation to the server's managers
    /// and sends an EcmServerException to the caller as a WcfFaultMessage fault.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class WcfDaemon : IWcfDaemon
    {
        private readonly IZenveVikServer zenveVikServer;

        public WcfDaemon(IZenveVikServer zenveVikServer)
        {
            this.zenveVikServer = zenveVikServer;
        }

        public ServerState GetServerState()
        {
            return ExecuteFunction(zenveVikServer.GetServerState);
        }

        public LicenseInfo GetLicenseInfo()
        {
            return ExecuteFunction(() => zenveVikServer.LicenseManager.GetLicenseInfo());
        }

        public VersionInfo GetVersionInfo()
        {
            return ExecuteFunction(() => zenveVikServer.RuntimeManager.GetVersionInfo());
        }

        public ICollection<Job> ListJobs()
        {
            return ExecuteFunction(() => zenveVikServer.JobManager.ListJobs());
        }

        public ICollection<Job> ListArchivedJobs()
        {
            return ExecuteFunction(() => zenveVikServer.JobManager.ListArchivedJobs());
        }

        public void StartWorkerThreadPool()
        {
            ExecuteAction(() => zenveVikServer.JobManager.StartWorkerThreadPool());
        }

        public void StopWorkerThreadPool()
        {
            ExecuteAction(() => zenveVikServer.JobManager.StopWorkerThreadPool());
        }

        public WorkerThreadPoolInfo GetWorkerThreadPoolInfo()
        {
            return ExecuteFunction(() => zenveVikServer.JobManager.GetWorkerThreadPoolInfo());
        }

        public DeviceActionResult ExecDeviceAction(int deviceActionID, int deviceID)
        {
            return ExecuteFunction(() => zenveVikServer.DeviceActionManager.ExecDeviceAction(deviceActionID, deviceID));
        }

        public DeviceActionResult GetDeviceActionResult(int deviceActionResultID)
        {
            return ExecuteFunction(() => zenveVikServer.DeviceActionManager.GetDeviceActionResult(deviceActionResultID));
        }

        public string ExpandDeviceEnvironmentVariables(string value, int deviceID, bool expandSystemEnvironmentVariables)
        {
            return ExecuteFunction(() => zenveVikServer.DeviceActionManager.ExpandDeviceEnvironmentVariables(value, deviceID, expandSystemEnvironmentVariables));
        }

        public string RegisterDeviceClientActionCommand(string value, int deviceID)
        {
            return ExecuteFunction(() => zenveVikServer.DeviceActionManager.RegisterDeviceClientActionCommand(value, deviceID));
        }

        public string GetDeviceClientActionCommand(string runid)
        {
            return ExecuteFunction(() => zenveVikServer.DeviceActionManager.GetDeviceClientActionCommand(runid));
        }

        public AccessControlData GetAccessControlData(PermissionType permissionType)
        {
            return ExecuteFunction(() => zenveVikServer.PermissionManager.GetAccessControlData(permissionType));
        }

        public ICollection<SoftwareCollectionGroupInfo> ListSoftwareCollectionGroupInfos()
        {
            return ExecuteFunction(() => zenveVikServer.PermissionManager.ListSoftwareCollectionGroupInfos());
        }

        public SoftwareCollectionGroup GetSoftwareCollectionGroup(int softwareCollectionGroupID)
        {
            return ExecuteFunction(() => zenveVikServer.PermissionManager.GetSoftwareCollectionGroup(softwareCollectionGroupID));
        }

        public int AddSoftwareCollectionGroup(SoftwareCollectionGroup softwareCollectionGroup)
        {
            return ExecuteFunction(() => zenveVikServer.PermissionManager.AddSoftwareCollectionGroup(softwareCollectionGroup));
        }

        public bool UpdateSoftwareCollectionGroup(SoftwareCollectionGroup softwareCollectionGroup)
        {
            return ExecuteFunction(() => zenveVikServer.PermissionManager.UpdateSoftwareCollectionGroup(softwareCollectionGroup));
        }

        public bool DeleteSoftwareCollectionGroup(int softwareCollectionGroupID)
        {
            return ExecuteFunction(() => zenveVikServer.PermissionManager.DeleteSoftwareCollectionGroup(softwareCollectionGroupID));
        }

        public ICollection<Permission> ListPermissions()
        {
            return ExecuteFunction(() => zenveVikServer.PermissionManager.ListPermissions());
        }

        public ICollection<RoleInfo> ListRoleInfos()
        {
            return ExecuteFunction(() => zenveVikServer.PermissionManager.ListRoleInfos());
        }

        public Role GetRole(int roleID)
        {
            return ExecuteFunction(() => zenveVikServer.PermissionManager.GetRole(roleID));
        }

        public int AddRole(Role role)
        {
            return ExecuteFunction(() => zenveVikServer.PermissionManager.AddRole(role));
        }

        public bool UpdateRole(Role role)
        {
            return ExecuteFunction(() => zenveVikServer.PermissionManager.UpdateRole(role));
        }

        public bool DeleteRole(int roleID)
        {
            return ExecuteFunction(() => zenveVikServer.PermissionManager.DeleteRole(roleID));
        }

        public ICollection<Profile> ListProfiles()
        {
            return ExecuteFunction(() => zenveVikServer.PermissionManager.ListProfiles());
        }

        public AuthorizedProfileCollection GetAuthorizedProfileCollection()
        {
            return ExecuteFunction(() => zenveVikServer.PermissionManager.GetAuthorizedProfileCollection());
        }

        public Profile GetProfile(int profileID)
        {
            return ExecuteFunction(() => zenveVikServer.PermissionManager.GetProfile(profileID));
        }

        public int AddProfile(Profile profile)
        {
            return ExecuteFunction(() => zenveVikServer.PermissionManager.AddProfile(profile));
        }

        public bool UpdateProfile(Profile profile)
        {
            return ExecuteFunction(() => zenveVikServer.PermissionManager.UpdateProfile(profile));
        }

        public bool DeleteProfile(int profileID)
        {
            return ExecuteFunction(() => zenveVikServer.PermissionManager.DeleteProfile(profileID));
        }

        /// <summary>
        /// User groups and device groups are served by the permission manager, which implements
        /// their interfaces as well.
        /// </summary>
        public ICollection<UserGroupInfo> ListUserGroupInfos()
        {
            return ExecuteFunction(() => ((IUserGroupManager)zenveVikServer.PermissionManager).ListUserGroupInfos());
        }

        public UserGroup GetUserGroup(int userGroupID)
        {
            return ExecuteFunction(() => ((IUserGroupManager)zenveVikServer.PermissionManager).GetUserGroup(userGroupID));
        }

        public int AddUserGroup(UserGroup userGroup)
        {
            return ExecuteFunction(() => ((IUserGroupManager)zenveVikServer.PermissionManager).AddUserGroup(userGroup));
        }

        public bool UpdateUserGroup(UserGroup userGroup)
        {
            return ExecuteFunction(() => ((IUserGroupManager)zenveVikServer.PermissionManager).UpdateUserGroup(userGroup));
        }

        public bool DeleteUserGroup(int userGroupID)
        {
            return ExecuteFunction(() => ((IUserGroupManager)zenveVikServer.PermissionManager).DeleteUserGroup(userGroupID));
        }

        public ICollection<DeviceGroupInfo> ListDeviceGroupInfos()
        {
            return ExecuteFunction(() => ((IDeviceGroupManager)zenveVikServer.PermissionManager).ListDeviceGroupInfos());
        }

        public DeviceGroup GetDeviceGroup(int deviceGroupID)
        {
            return ExecuteFunction(() => ((IDeviceGroupManager)zenveVikServer.PermissionManager).GetDeviceGroup(deviceGroupID));
        }

        public int AddDeviceGroup(DeviceGroup deviceGroup)
        {
            return ExecuteFunction(() => ((IDeviceGroupManager)zenveVikServer.PermissionManager).AddDeviceGroup(deviceGroup));
        }

        public bool UpdateDeviceGroup(DeviceGroup deviceGroup)
        {
            return ExecuteFunction(() => ((IDeviceGroupManager)zenveVikServer.PermissionManager).UpdateDeviceGroup(deviceGroup));
        }

        public bool DeleteDeviceGroup(int deviceGroupID)
        {
            return ExecuteFunction(() => ((IDeviceGroupManager)zenveVikServer.PermissionManager).DeleteDeviceGroup(deviceGroupID));
        }

        /// <summary>
        /// The old list operations take a search condition; it becomes the search filter of a
        /// data request, as the web console builds it.
        /// </summary>
        [Obsolete]
        public ICollection<User> ListUsers(SearchConditionExpression searchConditionExpression = null)
        {
            return ExecuteFunction(() => zenveVikServer.UserManager.ListUsers(CreateDataRequest(searchConditionExpression)).Items);
        }

        public ListResult<User> ListUsersNew(DataRequest dataRequest = null)
        {
            return ExecuteFunction(() => zenveVikServer.UserManager.ListUsers(dataRequest));
        }

        [Obsolete]
        public ICollection<UserInfo> ListUserInfos(SearchConditionExpression searchConditionExpression = null)
        {
            return ExecuteFunction(() => zenveVikServer.UserManager.ListUserInfos(CreateDataRequest(searchConditionExpression)).Items);
        }

        public ListResult<UserInfo> ListUserInfosNew(DataRequest dataRequest = null)
        {
            return ExecuteFunction(() => zenveVikServer.UserManager.ListUserInfos(dataRequest));
        }

        public User GetUser(int resourceID)
        {
            return ExecuteFunction(() => zenveVikServer.UserManager.GetUser(resourceID));
        }

        public void UpdateUser(User user)
        {
            ExecuteAction(() => zenveVikServer.UserManager.UpdateUser(user));
        }

        public Stream PublishImportDeviceTemplate(int deviceTypeID, bool includeAvailableDevices, bool includeExistingDevices)
        {
            return ExecuteFunction(() => zenveVikServer.DeviceImportManager.PublishImportDeviceTemplate(deviceTypeID, includeAvailableDevices, includeExistingDevices));
        }

        public ImportDeviceCollection ReadImportDeviceFile(Stream stream)
        {
            return ExecuteFunction(() => zenveVikServer.DeviceImportManager.ReadImportDeviceFile(stream));
        }

        public ImportDeviceHandle ImportDevices(Guid importDeviceCollectionID, IEnumerable<string> deviceNames, ImportDeviceState importDeviceState,
            bool stageDeviceAfterCreation)
        {
            return ExecuteFunction(() => zenveVikServer.DeviceImportManager.ImportDevices(importDeviceCollectionID, deviceNames, importDeviceState, stageDeviceAfterCreation));
        }

        public ImportDeviceHandle GetImportDeviceHandle(Guid importDeviceHandleID)
        {
            return ExecuteFunction(() => zenveVikServer.DeviceImportManager.GetImportDeviceHandle(importDeviceHandleID));
        }

        public StagingStateInfo GetStagingState(int deviceID)
        {
            return ExecuteFunction(() => zenveVikServer.StagingManager.GetStagingState(deviceID));
        }

        public ICollection<StagingSequenceStep> ListStagingSequenceSteps(int deviceID)
        {
            return ExecuteFunction(() => zenveVikServer.StagingManager.ListStagingSequenceSteps(deviceID));
        }

        public void StageDevices(IEnumerable<int> deviceIDs, bool clearPxe, bool removeFromUninstallCollection = false)
        {
            ExecuteAction(() => zenveVikServer.StagingManager.StageDevices(deviceIDs, clearPxe, removeFromUninstallCollection));
        }

        public void ConfirmStagingStates(IEnumerable<int> deviceIDs)
        {
            ExecuteAction(() => zenveVikServer.StagingManager.ConfirmStagingStates(deviceIDs));
        }

        public WindowsUpdateComplianceInfo GetWindowsUpdateComplianceInfo()
        {
            return ExecuteFunction(() => zenveVikServer.WindowsUpdateManager.GetWindowsUpdateComplianceInfo());
        }

        public WindowsUpdateSummaryState GetWindowsUpdateSummaryState(int deviceID)
        {
            return ExecuteFunction(() => zenveVikServer.WindowsUpdateManager.GetWindowsUpdateSummaryState(deviceID));
        }

        public WindowsUpdateComplianceData GetWindowsUpdateComplianceData(int deviceID)
        {
            return ExecuteFunction(() => zenveVikServer.WindowsUpdateManager.GetWindowsUpdateComplianceData(deviceID));
        }

        public WindowsUpdateScanData GetWindowsUpdateScanData(int deviceID)
        {
            return ExecuteFunction(() => zenveVikServer.WindowsUpdateManager.GetWindowsUpdateScanData(deviceID));
        }

        public ICollection<WindowsUpdateData> ListWindowsUpdateDataItems(int deviceID, WindowsUpdateDataFilter filter)
        {
            return ExecuteFunction(() => zenveVikServer.WindowsUpdateManager.ListWindowsUpdateDataItems(deviceID, filter));
        }

        public SoftwareStateInfo GetSoftwareState(ResourceInfo resourceInfo)
        {
            return ExecuteFunction(() => zenveVikServer.SoftwareManager.GetSoftwareState(resourceInfo));
        }

        public void UpdateSoftwareCollections(IEnumerable<SoftwareCollectionAssignment> softwareCollectionAssignments)
        {
            ExecuteAction(() => zenveVikServer.SoftwareManager.UpdateSoftwareCollections(softwareCollectionAssignments));
        }

        public ICollection<UserDeviceRelation> ListUserDeviceRelations(ResourceInfo resourceInfo)
        {
            return ExecuteFunction(() => zenveVikServer.SoftwareManager.ListUserDeviceRelations(resourceInfo));
        }

        public ICollection<SoftwareDeploymentState> ListSoftwareDeploymentStates(UserDeviceRelation userDeviceRelation)
        {
            return ExecuteFunction(() => zenveVikServer.SoftwareManager.ListSoftwareDeploymentStates(userDeviceRelation));
        }

        public ICollection<SoftwareDeploymentDTState> ListSoftwareDeploymentDTStates(UserDeviceRelation userDeviceRelation, int assignmentID,
            DeploymentEnforcementState enforcementState)
        {
            return ExecuteFunction(() => zenveVikServer.SoftwareManager.ListSoftwareDeploymentDTStates(userDeviceRelation, assignmentID, enforcementState));
        }

        public ICollection<SoftwareAssignmentState> ListIncompleteSoftwareAssignmentStates(ResourceInfo resourceInfo)
        {
            return ExecuteFunction(() => zenveVikServer.SoftwareManager.ListIncompleteSoftwareAssignmentStates(resourceInfo));
        }

        public void DeleteSoftwareAssignmentState(int softwareAssignmentStateID)
        {
            ExecuteAction(() => zenveVikServer.SoftwareManager.DeleteSoftwareAssignmentState(softwareAssignmentStateID));
        }

        public void ResetSoftwareAssignmentState(int softwareAssignmentStateID)
        {
            ExecuteAction(() => zenveVikServer.SoftwareManager.ResetSoftwareAssignmentState(softwareAssignmentStateID));
        }

        public ICollection<SoftwareCollectionType> ListSoftwareCollectionTypes(MemberType memberType)
        {
            return ExecuteFunction(() => zenveVikServer.SoftwareManager.ListSoftwareCollectionTypes(memberType));
        }

        public SoftwareCollectionType GetSoftwareCollectionType(int softwareCollectionTypeID)
        {
            return ExecuteFunction(() => zenveVikServer.SoftwareManager.GetSoftwareCollectionType(softwareCollectionTypeID));
        }

        public int AddSoftwareCollectionType(SoftwareCollectionType softwareCollectionType)
        {
            return ExecuteFunction(() => zenveVikServer.SoftwareManager.AddSoftwareCollectionType(softwareCollectionType));
        }

        public bool UpdateSoftwareCollectionType(SoftwareCollectionType softwareCollectionType)
        {
            return ExecuteFunction(() => zenveVikServer.SoftwareManager.UpdateSoftwareCollectionType(softwareCollectionType));
        }

        public bool DeleteSoftwareCollectionType(int softwareCollectionTypeID)
        {
            return ExecuteFunction(() => zenveVikServer.SoftwareManager.DeleteSoftwareCollectionType(softwareCollectionTypeID));
        }

        public ICollection<SoftwareCollectionInfo> ListSoftwareCollectionInfos(MemberType memberType, IEnumerable<ResourceInfo> resourceInfos)
        {
            return ExecuteFunction(() => zenveVikServer.SoftwareManager.ListSoftwareCollectionInfos(memberType, resourceInfos));
        }

        [Obsolete]
        public ICollection<DeviceInfo> ListDeviceInfos(SearchConditionExpression searchConditionExpression = null)
        {
            return ExecuteFunction(() => zenveVikServer.DeviceManager.ListDeviceInfos(CreateDataRequest(searchConditionExpression)).Items);
        }

        public ListResult<DeviceInfo> ListDeviceInfosNew(DataRequest dataRequest = null)
        {
            return ExecuteFunction(() => zenveVikServer.DeviceManager.ListDeviceInfos(dataRequest));
        }

        public Device GetDevice(int deviceID)
        {
            return ExecuteFunction(() => zenveVikServer.DeviceManager.GetDevice(deviceID));
        }

        public Device CreateDeviceTemplate(int deviceTypeID)
        {
            return ExecuteFunction(() => zenveVikServer.DeviceManager.CreateDeviceTemplate(deviceTypeID));
        }

        public int AddDevice(Device device, bool stageDeviceAfterCreation)
        {
            return ExecuteFunction(() => zenveVikServer.DeviceManager.AddDevice(device, stageDeviceAfterCreation));
        }

        public bool UpdateDevice(Device device)
        {
            return ExecuteFunction(() => zenveVikServer.DeviceManager.UpdateDevice(device));
        }

        public bool DeleteDevice(int deviceID, bool deleteSccmObject)
        {
            return ExecuteFunction(() => zenveVikServer.DeviceManager.DeleteDevice(deviceID, deleteSccmObject));
        }

        public int CopyDevice(int templateDeviceID, DeviceIdentifier deviceIdentifier, CopyOption copyOption)
        {
            return ExecuteFunction(() => zenveVikServer.DeviceManager.CopyDevice(templateDeviceID, deviceIdentifier, copyOption));
        }

        public void ReplaceDevice(int deviceIDToReplace, int deviceIDExchange, bool stageDeviceAfterReplacement)
        {
            ExecuteAction(() => zenveVikServer.DeviceManager.ReplaceDevice(deviceIDToReplace, deviceIDExchange, stageDeviceAfterReplacement));
        }

        public void ApplyDeviceConfig(int sourceDeviceID, int destDeviceID, CopyOption copyOption)
        {
            ExecuteAction(() => zenveVikServer.DeviceManager.ApplyDeviceConfig(sourceDeviceID, destDeviceID, copyOption));
        }

        public void ModifyDeviceMacGuid(int deviceId, string macAddress, Guid? smBiosGuid, bool stageAfterModification)
        {
            ExecuteAction(() => zenveVikServer.DeviceManager.ModifyDeviceMacGuid(deviceId, macAddress, smBiosGuid, stageAfterModification));
        }

        public ICollection<AvailableDeviceInfo> ListAvailableDeviceInfos()
        {
            return ExecuteFunction(() => zenveVikServer.DeviceManager.ListAvailableDeviceInfos());
        }

        public AvailableDevice GetAvailableDevice(int resourceID)
        {
            return ExecuteFunction(() => zenveVikServer.DeviceManager.GetAvailableDevice(resourceID));
        }

        public DeviceStateInfo GetDeviceState(int deviceID)
        {
            return ExecuteFunction(() => zenveVikServer.DeviceManager.GetDeviceState(deviceID));
        }

        /// <summary>
        /// The client sends the culture as its LCID.
        /// </summary>
        public ICollection<StatusMessage> ListStatusViewerMessages(int deviceID, int cultureInfo)
        {
            return ExecuteFunction(() => zenveVikServer.DeviceManager.ListStatusViewerMessages(deviceID, new CultureInfo(cultureInfo)));
        }

        public void SynchronizeDevices(IEnumerable<int> deviceIDs)
        {
            ExecuteAction(() => zenveVikServer.DeviceManager.SynchronizeDevices(deviceIDs));
        }

        public ICollection<DeviceGroupComplianceValue> ListDeviceGroupComplianceValuesForDevice(Device device)
        {
            return ExecuteFunction(() => zenveVikServer.DeviceManager.ListDeviceGroupComplianceValues(device));
        }

        public ICollection<DeviceTypeInfo> ListDeviceTypeInfos()
        {
            return ExecuteFunction(() => zenveVikServer.DeviceTypeManager.ListDeviceTypeInfos());
        }

        public DeviceType GetDeviceType(int deviceTypeID)
        {
            return ExecuteFunction(() => zenveVikServer.DeviceTypeManager.GetDeviceType(deviceTypeID));
        }

        public DeviceType CreateDeviceTypeTemplate()
        {
            return ExecuteFunction(() => zenveVikServer.DeviceTypeManager.CreateDeviceTypeTemplate());
        }

        public int AddDeviceType(DeviceType deviceType)
        {
            return ExecuteFunction(() => zenveVikServer.DeviceTypeManager.AddDeviceType(deviceType));
        }

        public bool UpdateDeviceType(DeviceType deviceType)
        {
            return ExecuteFunction(() => zenveVikServer.DeviceTypeManager.UpdateDeviceType(deviceType));
        }

        public bool DeleteDeviceType(int deviceTypeID)
        {
            return ExecuteFunction(() => zenveVikServer.DeviceTypeManager.DeleteDeviceType(deviceTypeID));
        }

        public ICollection<DeviceTypeAnalysisItem> GetDeviceTypeAnalysis()
        {
            return ExecuteFunction(() => zenveVikServer.DeviceTypeManager.GetDeviceTypeAnalysis());
        }

        public ICollection<DeviceGroupComplianceValue> ListDeviceGroupComplianceValuesForDeviceType(DeviceType deviceType)
        {
            return ExecuteFunction(() => zenveVikServer.DeviceTypeManager.ListDeviceGroupComplianceValues(deviceType));
        }

        private static DataRequest CreateDataRequest(SearchConditionExpression searchConditionExpression)
        {
            if (searchConditionExpression == null)
            {
                return null;
            }

            return new DataRequest
            {
                SearchFilter = new FilterSet
                {
                    Filters = searchConditionExpression.Filters,
                    LogicalOperator = searchConditionExpression.LogicalOperator
                }
            };
        }

        /// <summary>
        /// Runs a manager call; a server error reaches the caller as a fault with the server's code
        /// and message, which the client turns back into an EcmServerException.
        /// </summary>
        private static T ExecuteFunction<T>(Func<T> function)
        {
            try
            {
                return function();
            }
            catch (EcmServerException exception)
            {
                throw new FaultException<WcfFaultMessage>(new WcfFaultMessage(exception.ErrorCode, exception.Message), exception.Message);
            }
        }

        private static void ExecuteAction(Action action)
        {
            ExecuteFunction(() =>
            {
                action();
                return true;
            });
        }
    }
}
