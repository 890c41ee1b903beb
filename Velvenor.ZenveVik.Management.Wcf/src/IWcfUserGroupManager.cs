/*
 * Declares the WCF contract for user groups, with list, get, add, update and delete operations,
 * each dispatched on its own Action string with WcfFaultMessage as the typed fault.
 * IWcfPermissionManager inherits this contract, so these Action strings must stay unique within
 * that combined contract.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using Velvenor.ZenveVik.Management.Common;
using Velvenor.ZenveVik.Management.Common.Permissions;

namespace Velvenor.ZenveVik.Management.Wcf
{
    [ServiceContract]
    public interface IWcfUserGroupManager
    {
        [OperationContract(Action = "ListUserGroupInfos")]
        [FaultContract(typeof(WcfFaultMessage))]
        ICollection<UserGroupInfo> ListUserGroupInfos();

        [OperationContract(Action = "GetUserGroup")]
        [FaultContract(typeof(WcfFaultMessage))]
        UserGroup GetUserGroup(int userGroupID);

        [OperationContract(Action = "AddUserGroup")]
        [FaultContract(typeof(WcfFaultMessage))]
        int AddUserGroup(UserGroup userGroup);

        [OperationContract(Action = "UpdateUserGroup")]
        [FaultContract(typeof(WcfFaultMessage))]
        bool UpdateUserGroup(UserGroup userGroup);

        [OperationContract(Action = "DeleteUserGroup")]
        [FaultContract(typeof(WcfFaultMessage))]
        bool DeleteUserGroup(int userGroupID);
    }
}
