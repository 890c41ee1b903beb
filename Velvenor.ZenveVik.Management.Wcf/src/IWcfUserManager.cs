/*
 * Declares the WCF contract for reading and updating users: two obsolete list calls taking a
 * SearchConditionExpression, their DataRequest-based replacements returning ListResult, a get by
 * resource ID, and an update. The contract has no add or delete operation.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using Velvenor.ZenveVik.Management.Common;
using Velvenor.ZenveVik.Management.Common.Users;

namespace Velvenor.ZenveVik.Management.Wcf
{
    [ServiceContract]
    public interface IWcfUserManager
    {
        /// <summary>
        /// Obsolete only warns C# callers at compile time. The Action stays live, so existing
        /// clients can still call it.
        /// </summary>
        [OperationContract(Action = "ListUsers")]
        [FaultContract(typeof(WcfFaultMessage))]
        [Obsolete]
        ICollection<User> ListUsers(SearchConditionExpression searchConditionExpression = null);

        [OperationContract(Action = "ListUsersNew")]
        [FaultContract(typeof(WcfFaultMessage))]
        ListResult<User> ListUsersNew(DataRequest dataRequest = null);

        [OperationContract(Action = "ListUserInfos")]
        [FaultContract(typeof(WcfFaultMessage))]
        [Obsolete]
        ICollection<UserInfo> ListUserInfos(SearchConditionExpression searchConditionExpression = null);

        [OperationContract(Action = "ListUserInfosNew")]
        [FaultContract(typeof(WcfFaultMessage))]
        ListResult<UserInfo> ListUserInfosNew(DataRequest dataRequest = null);

        /// <summary>
        /// A user is looked up by resourceID rather than by a user-specific ID.
        /// </summary>
        [OperationContract(Action = "GetUser")]
        [FaultContract(typeof(WcfFaultMessage))]
        User GetUser(int resourceID);

        [OperationContract(Action = "UpdateUser")]
        [FaultContract(typeof(WcfFaultMessage))]
        void UpdateUser(User user);
    }
}
