/*
 * Lists users as UserInfo records for a caller, relying on the base UserItemReader's ListUserItems
 * and GetUserItemCount to load items and counts. When field filters are present, paging is lifted
 * from the request so every item is loaded, filtering and sorting happen in memory, and the
 * caller's original skip and take are applied afterwards. Any failure is logged and rethrown as an
 * EcmServerException carrying only a fixed error code.
 */
using Velvenor.ZenveVik.Management.Common;
using Velvenor.ZenveVik.Management.Common.Users;
using System;
using System.Linq;
using System.Reflection;
using System.Security.Principal;
using System.Linq.Dynamic;

using log4net;

namespace Velvenor.ZenveVik.Management.Core
{
    public class UserInfoReader : UserItemReader, IUserInfoReader
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public UserInfoReader(IPermissionManagerInternal permissionManager, string databaseConnection) : base(databaseConnection, permissionManager)
        {
        }

        /// <summary>
        /// identity is required; dataRequest may be null, in which case it is passed on as null and
        /// no filtering happens here.
        /// </summary>
        public ListResult<UserInfo> ListUserInfos(WindowsIdentity identity, DataRequest dataRequest = null)
        {
            if (identity == null)
            {
                throw new ArgumentNullException("identity");
            }

            try
            {
                Log.Debug("ListUserInfos");

                // Filtering applies only when the request carries at least one field filter.
                var isFilterEnabled = dataRequest != null && dataRequest.FieldFilters != null && dataRequest.FieldFilters.Any();

                var skip = 0;
                var take = 0;

                if (isFilterEnabled)
                {
                    skip = dataRequest.Skip;
                    take = dataRequest.Take;

                    // The request object is changed in place so the base reader returns every
                    // item; the original paging survives only in the local skip and take, not in
                    // dataRequest.
                    dataRequest.Skip = 0;
                    dataRequest.Take = int.MaxValue;
                }

                var allItems = ListUserItems(identity, dataRequest);

                var userInfoItems = allItems.Items
                    .Select(x => new UserInfo() { ResourceID = x.ResourceID, FullName = x.FullName, UserName = x.UserName, DomainName = x.DomainName, UniqueUserName = x.UniqueUserName })
                    .ToList();

                ListResult<UserInfo> result = new ListResult<UserInfo>();

                if (isFilterEnabled)
                {
                    userInfoItems = userInfoItems.Filter(dataRequest.FieldFilters).ToList();
                    result.NumItemsFiltered = userInfoItems.Count;
                    // NumItemsFiltered is the count after filtering but before paging; e.g. 40
                    // matches with skip 20 and take 10 returns the 21st to 30th items and reports
                    // 40. Sorting uses the request's SortOrder as a dynamic LINQ string.
                    result.Items = userInfoItems.OrderBy(dataRequest.SortOrder.ToSortString()).Skip(skip).Take(take).ToList();
                }
                else
                {
                    // Without filters the base reader's own count and paging are passed through
                    // unchanged.
                    result.NumItemsFiltered = allItems.NumItemsFiltered;
                    result.Items = userInfoItems;
                }
                
                // When filters apply, the logged count is the filtered count before paging, not
                // the number of items returned.
                Log.DebugFormat("ListUserInfos done, Count='{0}'", userInfoItems.Count);
                return result;
            }
            catch (Exception ex)
            {
                Log.Error("ListUserInfos failed", ex);
                // The caught exception is only logged; callers receive just the error code.
                throw new EcmServerException("LIST_USER_INFOS_FAILED");
            }
        }

        public int GetUserCount()
        {
            try
            {
                Log.Debug("GetUserCount");
                var userCount = GetUserItemCount();
                
                Log.DebugFormat("GetUserCount done, Count='{0}'", userCount);
                return userCount;
            }
            catch (Exception ex)
            {
                Log.Error("GetUserCount failed", ex);
                throw new EcmServerException("GET_USER_COUNT_FAILED");
            }
        }
    }
}
