/*
 * Builds User objects by reading user items, then the primary device IDs of those users, then the
 * device infos for all those IDs in one OR-filtered request. It passes the devices to the
 * summary-state factory and merges each state into its user. When field filters are present,
 * paging is deferred: every matching item is read, and filtering, sorting and paging run in memory
 * on the composed users. Any failure inside a read is logged and rethrown as an EcmServerException
 * carrying only a code string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Dynamic;
using System.Reflection;
using System.Security.Principal;
using log4net;
using Velvenor.ZenveVik.Management.Common;
using Velvenor.ZenveVik.Management.Common.Devices;
using Velvenor.ZenveVik.Management.Common.Users;
using Velvenor.ZenveVik.Management.DataAccess;
using User = Velvenor.ZenveVik.Management.Common.Users.User;

namespace Velvenor.ZenveVik.Management.Core
{
    /// <summary>
    /// ListUserItems, GetUserItem and ListPrimaryDeviceIDsForUser are called on this instance; the
    /// connection string and permission manager go to the UserItemReader base.
    /// </summary>
    public class UserReader : UserItemReader, IUserReader
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private readonly IDeviceInfoReader deviceInfoReader;
        private readonly IUserSummaryStateFactory userSummaryStateFactory;

        /// <summary>
        /// Initializes a new instance of the <see cref="UserReader"/> class.
        /// </summary>
        /// <param name="permissionManager">The permission manager.</param>
        /// <param name="deviceInfoReader"> The device info reader. </param>
        /// <param name="userSummaryStateFactory"> The factory for getting user summary state</param>
        /// <param name="databaseConnection">The database connection.</param>
        public UserReader(
            IPermissionManagerInternal permissionManager,
            IDeviceInfoReader deviceInfoReader,
            IUserSummaryStateFactory userSummaryStateFactory,
            string databaseConnection) : base(databaseConnection, permissionManager)
        {
            // The base constructor has already run when these checks execute.
            if (deviceInfoReader == null)
            {
                throw new ArgumentNullException("deviceInfoReader");
            }

            if (userSummaryStateFactory == null)
            {
                throw new ArgumentNullException("userSummaryStateFactory");
            }

            this.deviceInfoReader = deviceInfoReader;
            this.userSummaryStateFactory = userSummaryStateFactory;
        }

        /// <summary>
        /// Gets a list of users
        /// </summary>
        /// <param name="identity">The user's identity</param>
        /// <param name="dataRequest">The options that determine which users to select.</param>
        /// <returns>
        /// A list of users
        /// </returns>
        public ListResult<User> ListUsers(
            WindowsIdentity identity,
            DataRequest dataRequest = null)
        {
            if (identity == null)
            {
                throw new ArgumentNullException("identity");
            }

            try
            {
                Log.Debug($"ListUsers");

                // True only for a non-null request with at least one field filter; otherwise the
                // base read's own paging and count are used as they are.
                bool filterUsers = dataRequest != null && dataRequest.FieldFilters != null && dataRequest.FieldFilters.Any();
                 
                int skip = 0;
                int take = 0;
                if (filterUsers)
                {
                    // The requested page is saved and the request is widened, because the page can
                    // only be cut after the in-memory filter; e.g. Skip 20, Take 10 becomes Skip
                    // 0, Take Int32.MaxValue, and the caller's DataRequest object keeps those
                    // widened values.
                    skip = dataRequest.Skip;
                    take = dataRequest.Take;
                    dataRequest.Skip = 0;
                    dataRequest.Take = Int32.MaxValue;
                }

                var usersResult = this.ListUserItems(identity, dataRequest);
                // Maps each listed user to the IDs of that user's primary devices.
                var primaryDevicesDictionary = this.ListPrimaryDeviceIDsForUser(identity, usersResult.Items.Select(user => user.ResourceID));
                // Flattens and de-duplicates the IDs so a shared device is requested once; e.g.
                // user 1 with devices 5 and 7 and user 2 with device 7 give the IDs 5 and 7.
                var deviceRequest = this.GetDeviceIDFilterRequest(primaryDevicesDictionary.Values.SelectMany(id => id).Distinct());
                var deviceInfo = this.deviceInfoReader.ListDeviceInfos(identity, deviceRequest).Items;

                // One factory call covers every listed user, using the device infos fetched for
                // all of them.
                var allocationSummaryStateCollection = userSummaryStateFactory.CreateUserPrimaryDeviceAllocationSummaryState(identity, primaryDevicesDictionary, deviceInfo);
                // This is an inner join: a user with no matching state is dropped, and a user with
                // two states appears twice.
                var users = usersResult.Items
                    .Join(
                    allocationSummaryStateCollection,
                    user => user.ResourceID,
                    state => state.UserResourceID,
                    (UserItem user, UserPrimaryDeviceAllocationSummaryState state) => new User()
                    {
                        ResourceID = user.ResourceID,
                        FullName = user.FullName,
                        UserName = user.UserName,
                        DomainName = user.DomainName,
                        UniqueUserName = user.UniqueUserName,
                        OUPath = user.OUPath,
                        ADGroups = user.ADGroups,
                        SummaryState = state.SummaryState,
                        PrimaryDeviceNames = state.PrimaryDeviceNames
                    }).ToList();

                var listResult = new ListResult<User>();
                if (filterUsers)
                {
                    // NumItemsFiltered is the count after filtering and before paging; e.g. 35
                    // matches with Skip 20, Take 10 give NumItemsFiltered 35 and items 21 to 30.
                    users = users.Filter(dataRequest.FieldFilters).ToList();
                    listResult.NumItemsFiltered = users.Count;
                    // The sort string goes to the System.Linq.Dynamic OrderBy; in the unfiltered
                    // branch the order is whatever ListUserItems returned.
                    listResult.Items = users.OrderBy(dataRequest.SortOrder.ToSortString()).Skip(skip).Take(take).ToList();
                }
                else
                {
                    listResult.NumItemsFiltered = usersResult.NumItemsFiltered;
                    listResult.Items = users;
                }

                // In the filtered branch users.Count is the post-filter count, not the page size.
                Log.DebugFormat("ListUsers done, Count='{0}', Take='{1}'", listResult.NumItemsFiltered, users.Count);
                return listResult;                
            }
            catch (Exception ex)
            {

                Log.Error($"ListUsers failed", ex);
                // The original exception is only logged. The ArgumentNullException for identity is
                // thrown before the try block and so reaches callers unwrapped.
                throw new EcmServerException("LIST_USERS_FAILED");
            }
        }

        /// <summary>
        /// Gets the user with the specified ID
        /// </summary>
        /// <param name="resourceID"> The ID of the user</param>
        /// <param name="identity">The identity of the user requesting the user</param>
        /// <returns>
        /// The user
        /// </returns>
        public User GetUser(int resourceID, WindowsIdentity identity)
        {
            if (identity == null)
            {
                throw new ArgumentNullException("identity");
            }

            User user = null;
            try
            {
                Log.Debug($"GetUser");
                // Reads the base user item first; the primary device lookup below uses the
                // resourceID argument.
                var userItem = GetUserItem(resourceID, identity);
                // A one-element list lets the bulk helpers shared with ListUsers serve a single
                // user.
                var resourceIDList = new List<int>() { resourceID };
                var primaryDevicesDictionary = this.ListPrimaryDeviceIDsForUser(identity, resourceIDList);
                var deviceRequest = this.GetDeviceIDFilterRequest(primaryDevicesDictionary.Values.SelectMany(id => id).Distinct());
                var deviceInfo = this.deviceInfoReader.ListDeviceInfos(identity, deviceRequest).Items;

                var allocationSummaryStateCollection = userSummaryStateFactory.CreateUserPrimaryDeviceAllocationSummaryState(identity, primaryDevicesDictionary, deviceInfo);
                // If the factory returns no state, the property reads below throw, and the catch
                // reports GET_USER_FAILED.
                UserPrimaryDeviceAllocationSummaryState allocationSummaryState = allocationSummaryStateCollection.FirstOrDefault();
                
                user = new User()
                {
                    ResourceID = userItem.ResourceID,
                    FullName = userItem.FullName,
                    UserName = userItem.UserName,
                    DomainName = userItem.DomainName,
                    UniqueUserName = userItem.UniqueUserName,
                    OUPath = userItem.OUPath,
                    ADGroups = userItem.ADGroups,
                    SummaryState = allocationSummaryState.SummaryState,
                    PrimaryDeviceNames = allocationSummaryState.PrimaryDeviceNames
                };

                Log.DebugFormat("GetUser done, Name='{0}'", user.UniqueUserName);
            }
            catch (Exception ex)
            {
                Log.Error($"GetUser failed", ex);
                throw new EcmServerException("GET_USER_FAILED");
            }

            return user;
        }

        /// <summary>
        /// Builds one Equal filter on the device ID property per ID, combined with Or; e.g. IDs 5
        /// and 7 give ID = 5 OR ID = 7.
        /// </summary>
        private DataRequest GetDeviceIDFilterRequest(IEnumerable<int> deviceIDs)
        {
            DataRequest deviceRequest = new DataRequest();
            deviceRequest.SearchFilter = new FilterSet() { LogicalOperator = LogicalOperator.Or };
            deviceRequest.SearchFilter.Filters = deviceIDs.Select(deviceID => new Filter()
            {
                PropertyName = DeviceFilterProperty.ID.ToString(),
                Option = FilterOption.Equal,
                Value = deviceID
            }).ToList();

            return deviceRequest;
        }
    }
}
