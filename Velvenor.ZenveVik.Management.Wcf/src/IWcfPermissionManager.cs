/*
 * Declares the WCF contract for access control: access control data per permission type, software
 * collection groups, permissions, roles and profiles, with list, get, add, update and delete calls
 * where present. It also inherits the user group and device group contracts, so one endpoint of
 * this contract serves their operations as well. All operations dispatch on explicit Action
 * strings and report failures as WcfFaultMessage faults.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using Velvenor.ZenveVik.Management.Common;
using Velvenor.ZenveVik.Management.Common.Users;
using Velvenor.ZenveVik.Management.Common.Permissions;

namespace Velvenor.ZenveVik.Management.Wcf
{
    /// <summary>
    /// Contract inheritance merges the base contracts' operations into this one. WCF requires every
    /// Action across the combined set to be unique, so a new operation here must not reuse an
    /// Action string from either base.
    /// </summary>
    [ServiceContract]
    public interface IWcfPermissionManager : IWcfUserGroupManager, IWcfDeviceGroupManager
    {
        /// <summary>
        /// PermissionType is the only input and selects which AccessControlData is returned.
        /// </summary>
        [OperationContract(Action = "GetAccessControlData")]
        [FaultContract(typeof(WcfFaultMessage))]
        AccessControlData GetAccessControlData(PermissionType permissionType);

        [OperationContract(Action = "ListSoftwareCollectionGroupInfos")]
        [FaultContract(typeof(WcfFaultMessage))]
        ICollection<SoftwareCollectionGroupInfo> ListSoftwareCollectionGroupInfos();

        [OperationContract(Action = "GetSoftwareCollectionGroup")]
        [FaultContract(typeof(WcfFaultMessage))]
        SoftwareCollectionGroup GetSoftwareCollectionGroup(int softwareCollectionGroupID);

        [OperationContract(Action = "AddSoftwareCollectionGroup")]
        [FaultContract(typeof(WcfFaultMessage))]
        int AddSoftwareCollectionGroup(SoftwareCollectionGroup softwareCollectionGroup);

        [OperationContract(Action = "UpdateSoftwareCollectionGroup")]
        [FaultContract(typeof(WcfFaultMessage))]
        bool UpdateSoftwareCollectionGroup(SoftwareCollectionGroup softwareCollectionGroup);

        [OperationContract(Action = "DeleteSoftwareCollectionGroup")]
        [FaultContract(typeof(WcfFaultMessage))]
        bool DeleteSoftwareCollectionGroup(int softwareCollectionGroupID);

        /// <summary>
        /// Permissions have only a list operation here. There are no get, add, update or delete
        /// calls for them.
        /// </summary>
        [OperationContract(Action = "ListPermissions")]
        [FaultContract(typeof(WcfFaultMessage))]
        ICollection<Common.Permissions.Permission> ListPermissions();

        [OperationContract(Action = "ListRoleInfos")]
        [FaultContract(typeof(WcfFaultMessage))]
        ICollection<RoleInfo> ListRoleInfos();

        [OperationContract(Action = "GetRole")]
        [FaultContract(typeof(WcfFaultMessage))]
        Role GetRole(int roleID);

        [OperationContract(Action = "AddRole")]
        [FaultContract(typeof(WcfFaultMessage))]
        int AddRole(Role role);

        [OperationContract(Action = "UpdateRole")]
        [FaultContract(typeof(WcfFaultMessage))]
        bool UpdateRole(Role role);

        [OperationContract(Action = "DeleteRole")]
        [FaultContract(typeof(WcfFaultMessage))]
        bool DeleteRole(int roleID);

        [OperationContract(Action = "ListProfiles")]
        [FaultContract(typeof(WcfFaultMessage))]
        ICollection<Profile> ListProfiles();

        /// <summary>
        /// Unlike ListProfiles, this call returns an AuthorizedProfileCollection instead of a
        /// collection of Profile objects.
        /// </summary>
        [OperationContract(Action = "GetAuthorizedProfileCollection")]
        [FaultContract(typeof(WcfFaultMessage))]
        AuthorizedProfileCollection GetAuthorizedProfileCollection();

        [OperationContract(Action = "GetProfile")]
        [FaultContract(typeof(WcfFaultMessage))]
        Profile GetProfile(int profileID);

        [OperationContract(Action = "AddProfile")]
        [FaultContract(typeof(WcfFaultMessage))]
        int AddProfile(Profile profile);

        [OperationContract(Action = "UpdateProfile")]
        [FaultContract(typeof(WcfFaultMessage))]
        bool UpdateProfile(Profile profile);

        [OperationContract(Action = "DeleteProfile")]
        [FaultContract(typeof(WcfFaultMessage))]
        bool DeleteProfile(int profileID);
    }
}
