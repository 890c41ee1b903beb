/*
 * Forwards user listing, lookup and update to an IWcfUserManager proxy through the ExecuteFunction
 * and ExecuteAction helpers of AbstractManager.
 */
using System;
using Velvenor.ZenveVik.Management.Common;
using Velvenor.ZenveVik.Management.Common.Users;
using Velvenor.ZenveVik.Management.Wcf;

namespace Velvenor.ZenveVik.Management.Client
{
    internal class UserManager : AbstractManager, IUserManager
    {
        private readonly IWcfUserManager manager;

        public UserManager(IWcfUserManager manager)
        {
            this.manager = manager;
        }

        /// <summary>
        /// Both list methods call the proxy's ListUsersNew and ListUserInfosNew, not members with
        /// the same name. dataRequest defaults to null and is forwarded unchanged, so the proxy
        /// decides what a null request returns.
        /// </summary>
        public ListResult<User> ListUsers(DataRequest dataRequest = null)
        {
            Func<ListResult<User>> wcfFunction = () => manager.ListUsersNew(dataRequest);
            return ExecuteFunction(wcfFunction);
        }

        public ListResult<UserInfo> ListUserInfos(DataRequest dataRequest = null)
        {
            Func<ListResult<UserInfo>> wcfFunction = () => manager.ListUserInfosNew(dataRequest);
            return ExecuteFunction(wcfFunction);
        }

        public User GetUser(int resourceID)
        {
            Func<User> wcfFunction = () => manager.GetUser(resourceID);
            return ExecuteFunction(wcfFunction);
        }

        /// <summary>
        /// Nothing is returned, so the caller gets no confirmation value back from the update.
        /// </summary>
        public void UpdateUser(User user)
        {
            Action wcfAction = () => manager.UpdateUser(user);
            ExecuteAction(wcfAction);
        }
    }
}
