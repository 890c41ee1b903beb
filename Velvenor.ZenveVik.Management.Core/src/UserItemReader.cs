/*
 * Reads user records from the ZenveVik database and turns them into UserItem results, limited to
 * what a caller's Windows identity may see. Each public method opens its own entity context from
 * the stored connection string and disposes it before returning. With an identity, visible users
 * come from the permission manager's profiles for "ListUsers" and visible devices from its
 * profiles for "ListDeviceInfos". With a null identity, every profile-user access row and every
 * device is used. ListUserItems normalizes the request, gathers the visible user IDs, narrows them
 * by any ResourceID conditions, and builds UserIndex items carrying group names, profile IDs and
 * primary device names before filtering, sorting and paging them.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Linq.Dynamic;
using System.Linq.Expressions;
using System.Reflection;
using System.Security.Principal;
using Velvenor.ZenveVik.Management.Common;
using Velvenor.ZenveVik.Management.Common.Users;
using Velvenor.ZenveVik.Management.DataAccess;
using log4net;

namespace Velvenor.ZenveVik.Management.Core
{
    public class UserItemReader : IUserItemReader
    {
        /// <summary>
        /// One logger for the class, named after the declaring type.
        /// </summary>
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private readonly string databaseConnection;
        /// <summary>
        /// Supplies the profile IDs an identity holds for a named operation, and the user or device
        /// access items attached to those profiles.
        /// </summary>
        protected readonly IPermissionManagerInternal permissionManager;

        #region Constructor, Destructor and Cleanup methods

        /// <summary>
        /// Both arguments are required and a null one throws ArgumentNullException. Only the
        /// connection string is kept, and each call builds a fresh context from it.
        /// </summary>
        public UserItemReader(string databaseConnection, IPermissionManagerInternal permissionManager)
        {
            if (databaseConnection == null)
            {
                throw new ArgumentNullException("dbConnection");
            }
            if (permissionManager == null)
            {
                throw new ArgumentNullException("permissionManager");
            }

            this.databaseConnection = databaseConnection;
            this.permissionManager = permissionManager;
        }

        #endregion Constructor, Destructor and Cleanup methods

        #region IUserItemReader interface methods

        public ListResult<UserItem> ListUserItems(WindowsIdentity identity = null, DataRequest dataRequest = null)
        {
            try
            {
                Log.Debug("ListUserItems");
                // After this call SortOrder holds at least one entry and FieldFilters is not null,
                // so ToSortString below always has a sort to apply.
                dataRequest = PrepareDataRequest(dataRequest);
                ListResult<UserItem> listResult = new ListResult<UserItem>();

                using (ZenveVikEntities context = new ZenveVikEntities(databaseConnection))
                {
                    var userAccessItems = GetUserAccessItems(identity, context);
                    // Deferred projection of the visible user IDs. It is enumerated later by the
                    // intersection, Count() and the SQL Contains.
                    var userIDs = userAccessItems.Select(item => item.UserResourceID);

                    // Called before the Filters.Any() check below, because this reads the
                    // ResourceID conditions out of the search filter.
                    var filteredUserIDs = GetFilteredUserIDs(dataRequest);
                    // An empty list means no ID restriction, not "match nothing". For example,
                    // visible IDs {1,2,3} with filter IDs {2,5} leave {2}, and with no ResourceID
                    // filter they stay {1,2,3}.
                    if (filteredUserIDs.Count > 0)
                    {
                        userIDs = userIDs.Intersect(filteredUserIDs);
                    }

                    // Still an unexecuted query, so the sorting and paging in the else branch run
                    // in the database.
                    var entityUsers = ListUserEntities(identity, context, userIDs);

                    ICollection<UserIndex> userIndexItems;
                    // The remaining conditions are applied to UserIndex items, which carry the
                    // computed group, profile and device data. Every visible user is therefore
                    // loaded and enriched before filtering, counting and paging happen in memory.
                    if (dataRequest.SearchFilter != null && dataRequest.SearchFilter.Filters.Any())
                    {
                        userIndexItems = ListUserIndexItems(entityUsers, userAccessItems, identity, context);
                        userIndexItems = userIndexItems.Filter(dataRequest.SearchFilter).ToList();
                        // This is the count after filtering and before paging, so callers can
                        // compute the number of pages.
                        listResult.NumItemsFiltered = userIndexItems.Count;

                        // Dynamic LINQ sorts by the property-name string built from SortOrder.
                        // With Skip 20 and Take 10, this keeps the 21st to 30th matching items.
                        userIndexItems = userIndexItems.OrderBy(dataRequest.SortOrder.ToSortString()).Skip(dataRequest.Skip).Take(dataRequest.Take).ToList();
                    }
                    else
                    {
                        // This counts the visible, ID-filtered user IDs, since no search
                        // conditions remain to narrow them.
                        listResult.NumItemsFiltered = userIDs.Count();
                        // Sorting and paging are added to the query, so only one page of User rows
                        // is loaded and enriched below.
                        entityUsers = entityUsers.OrderBy(dataRequest.SortOrder.ToSortString()).Skip(dataRequest.Skip).Take(dataRequest.Take);

                        userIndexItems = ListUserIndexItems(entityUsers, userAccessItems, identity, context);
                    }

                    // Each UserIndex is cast to UserItem for the result list.
                    listResult.Items = userIndexItems.Select(userItem => (UserItem)userItem).ToList();
                    Log.DebugFormat("ListUserItems done, Count='{0}'", listResult.Items.Count);
                    return listResult;
                }

            }
            catch (Exception exception)
            {
                Log.Error("ListUserItems failed", exception);
                throw;
            }
        }

        /// <summary>
        /// Returns null when the user is not found. With an identity, it also returns null when the
        /// user is outside that identity's visible users. With a null identity, the ID is queried
        /// directly.
        /// </summary>
        public UserItem GetUserItem(int resourceID, WindowsIdentity identity = null)
        {
            try
            {
                Log.Debug("Start GetUserItem");
                UserItem filteredUserItem = null;

                using (ZenveVikEntities context = new ZenveVikEntities(databaseConnection))
                {
                    // Keeps only the access entry for the requested user, which is used below for
                    // profile and group data.
                    var userAccessItems = GetUserAccessItems(identity, context).Where(item => item.UserResourceID == resourceID).ToList();
                    var entityUsers = ListUserEntities(identity, context, identity == null ? new int[] { resourceID } : userAccessItems.Select(item => item.UserResourceID).ToArray());

                    var userIndexItem = ListUserIndexItems(entityUsers, userAccessItems, identity, context).FirstOrDefault();
                    if (userIndexItem != null)
                    {
                        // Copies the index fields into a new UserItem. ADGroups is copied into a
                        // new list.
                        filteredUserItem = new UserItem()
                        {
                            ResourceID     = userIndexItem.ResourceID,
                            FullName       = userIndexItem.FullName,
                            UserName       = userIndexItem.UserName,
                            DomainName     = userIndexItem.DomainName,
                            UniqueUserName = userIndexItem.UniqueUserName,
                            OUPath         = userIndexItem.OUPath,
                            ADGroups       = userIndexItem.ADGroups.ToList(),
                            PrimaryDeviceNames = userIndexItem.PrimaryDeviceNames,
                            ProfileIDs     = userIndexItem.ProfileIDs
                        };
                    }
                }

                Log.DebugFormat("End GetUserItem");
                return filteredUserItem;
            }
            catch (Exception exception)
            {
                Log.Error("GetUserItem failed", exception);
                throw;
            }
        }


        /// <summary>
        /// Counts every row in the User table, with no identity or permission narrowing.
        /// </summary>
        public int GetUserItemCount()
        {
            try
            {
                Log.Debug("GetUserCount");
                int userCount;
                using (ZenveVikEntities context = new ZenveVikEntities(databaseConnection))
                {
                    userCount = context.User.Count();
                }

                Log.DebugFormat("GetUserCount, Count='{0}'", userCount);
                return userCount;
            }
            catch (Exception exception)
            {
                Log.Error("GetUserCount failed", exception);
                throw;
            }
        }


        #endregion IUserItemReader interface methods

        #region Protected methods



        /// <summary>
        /// Maps each requested user ID to the IDs of related devices the identity may see. Every
        /// requested ID ends up as a key, with an empty list when nothing matches. For example,
        /// user 7 related to devices 3 and 9, with only 3 visible, gives 7 → [3]. It opens its own
        /// context.
        /// </summary>
        protected IDictionary<int, List<int>> ListPrimaryDeviceIDsForUser(WindowsIdentity identity, IEnumerable<int> userIDs)
        {
            try
            {
                Log.Debug("ListPrimaryDeviceIDsForUser");

                using (ZenveVikEntities context = new ZenveVikEntities(databaseConnection))
                {
                    var accessibleDeviceIDs = ListAccessibleDeviceIDs(identity, context);

                    // All user-device relation pairs are loaded, then joined in memory with the
                    // requested users and the visible devices.
                    var relations = context.UserDeviceRelation.Select(rel => new { rel.UserResourceID, rel.DeviceID }).ToList();
                    var accessibleRelations = from userID in userIDs
                                              join relation in relations
                                              on userID equals relation.UserResourceID
                                              join deviceID in accessibleDeviceIDs
                                              on relation.DeviceID equals deviceID
                                              select new { relation.UserResourceID, relation.DeviceID };
                
                    // Device IDs are not deduplicated here, unlike the name lists in
                    // GetUserDeviceDictionary.
                    var userDeviceDictionary =  accessibleRelations.GroupBy(a => a.UserResourceID, a => a.DeviceID).Select(g => g).AsParallel().ToDictionary(key => key.Key, value => value.ToList());
                    // Adds an empty list for users without visible devices, so callers can index
                    // the dictionary by any requested ID.
                    foreach(var userID in userIDs)
                    {
                        if(!userDeviceDictionary.ContainsKey(userID))
                        {
                            userDeviceDictionary.Add(userID, new List<int>());
                        }
                    }

                    return userDeviceDictionary;
                }
            }
            catch (Exception exception)
            {
                Log.Error("ListPrimaryDeviceIDsForUser failed", exception);
                throw;
            }
        }

        /// <summary>
        /// A null condition returns all items as a list. Otherwise the filters and their logical
        /// operator are compiled into one predicate and applied in memory.
        /// </summary>
        private static ICollection<UserIndex> FilterIndexItems(SearchConditionExpression searchConditionExpression, IEnumerable<UserIndex> indexItems)
        {
            if (searchConditionExpression != null)
            {
                var expression = ExpressionBuilder.GetExpression<UserIndex>(searchConditionExpression.Filters, searchConditionExpression.LogicalOperator).Compile();
                var query = indexItems.Where(expression).ToList();
                return query;
            }

            return indexItems.ToList();
        }

        /// <summary>
        /// With an identity, the user access items come from the profiles granted "ListUsers". An
        /// identity with no such profile gets an empty collection, so it sees no users.
        /// </summary>
        private ICollection<ProfileUserAccessItem> GetUserAccessItems(WindowsIdentity identity, ZenveVikEntities context)
        {
            ICollection<ProfileUserAccessItem> userAccessItems;
            if (identity != null)
            {
                var readProfileIDs = permissionManager.ListProfileIDs("ListUsers", identity);

                if (readProfileIDs.Any())
                {
                    userAccessItems = permissionManager.ListProfileUserAccessItems(readProfileIDs);
                }
                else
                {
                    userAccessItems = new List<ProfileUserAccessItem>();
                }
            }
            else
            {
                // Without an identity, the access view rows are grouped per user. ProfileIDs and
                // UserGroupIDs each get one entry per row of that user, so repeats are possible.
                userAccessItems = context.v_ProfileUserAccess.GroupBy(x => x.UserResourceID)
                    .Select(x => new ProfileUserAccessItem
                    {
                        UserResourceID = x.Key,
                        ProfileIDs = x.Select(y => y.ProfileID).ToList(),
                        UserGroupIDs = x.Select(z => z.UserGroupID).ToList()
                    }).ToList();
            }

            return userAccessItems;
        }

        /// <summary>
        /// Loads the users as UserIndex items, then adds group names, profile IDs and device names.
        /// CreateIndex runs only for users that have an access item, and the others are returned
        /// with just their table fields.
        /// </summary>
        private IList<UserIndex> ListUserIndexItems(IQueryable<DataAccess.User> users, ICollection<ProfileUserAccessItem> userAccessItems, WindowsIdentity identity, ZenveVikEntities context)
        {
            var entityUsers = users.Select(user => new UserIndex()
            {
                ResourceID = user.ResourceID,
                FullName = user.FullName,
                UserName = user.UserName,
                DomainName = user.DomainName,
                UniqueUserName = user.UniqueUserName,
                OUPath = user.OUPath,
                ADGroup = user.GroupMembershipNames
            }).ToList();

            // Deferred over the loaded list and enumerated by GetUserDeviceDictionary.
            var userIDs = entityUsers.Select(user => user.ResourceID);
            var primaryDevicesForUsers = GetUserDeviceDictionary(identity, context, userIDs);
            // All group names are loaded once. Every UserGroupID in the access items must be a key
            // here, because the indexer below throws KeyNotFoundException for a missing ID.
            var userGroups = context.UserGroup.ToDictionary(x => x.ID, x => x.Name);
            // Runs in parallel. Each iteration writes only to its own user, while the shared
            // collections are only read.
            entityUsers.AsParallel().ForAll(user =>
            {
                var userAccess = userAccessItems.FirstOrDefault(item => item.UserResourceID == user.ResourceID);
                if (userAccess != null)
                {
                    user.UserGroupNames = userAccess.UserGroupIDs.Select(id => userGroups[id]).ToList();
                    user.ProfileIDs = userAccess.ProfileIDs;
                    // Users with no visible related device get an empty list, because the
                    // dictionary omits them.
                    user.PrimaryDeviceNames = primaryDevicesForUsers.ContainsKey(user.ResourceID) ? primaryDevicesForUsers[user.ResourceID] : new List<string>();
                    // Called after the group, profile and device fields are set.
                    user.CreateIndex();
                }
            });
            return entityUsers;
        }

        /// <summary>
        /// Maps user IDs to the distinct names of related devices the identity may see. Users with
        /// none are left out. For example, devices 3 and 4 that are both named "A" give ["A"].
        /// </summary>
        private Dictionary<int, List<string>> GetUserDeviceDictionary(WindowsIdentity identity, ZenveVikEntities context, IEnumerable<int> userIDs)
        {
            var accessibleDevices = ListAccessibleDeviceIDsAndNames(identity, context);
            var relations = context.UserDeviceRelation.Select(rel => new { rel.UserResourceID, rel.DeviceID}).ToList();
            var accessibleRelations = from userID in userIDs
                                      join relation in relations
                                      on userID equals relation.UserResourceID
                                      join deviceID in accessibleDevices.Keys
                                      on relation.DeviceID equals deviceID
                                      select new { relation.UserResourceID, relation.DeviceID};

            return accessibleRelations.GroupBy(a => a.UserResourceID, a => a.DeviceID).Select(g => g).AsParallel().ToDictionary(key => key.Key, value => value.ToList().Select(id => accessibleDevices[id]).Distinct().ToList());
        }

        /// <summary>
        /// Returns a deferred query. The userIDs sequence is turned into SQL and evaluated only
        /// when the query runs.
        /// </summary>
        private IQueryable<DataAccess.User> ListUserEntities(WindowsIdentity identity, ZenveVikEntities context, IEnumerable<int> userIDs)
        {
            var entityUsers = context.User.Where(user => userIDs.Contains(user.ResourceID));
            return entityUsers;
        }
        /// <summary>
        /// With an identity, device access comes from the profiles granted "ListDeviceInfos". With
        /// no such profile the result is empty, and with a null identity every device is included,
        /// keyed by ID with its name.
        /// </summary>
        private IDictionary<int, string> ListAccessibleDeviceIDsAndNames(WindowsIdentity identity, ZenveVikEntities context)
        {
            IDictionary<int, string> accessibleDeviceIDs;
            if (identity != null)
            {
                var profileIDs = permissionManager.ListProfileIDs("ListDeviceInfos", identity);

                if (profileIDs.Any())
                {
                    var profileDeviceAccessItems = permissionManager.ListProfileDeviceAccessItems(profileIDs);

                    var deviceIDs = profileDeviceAccessItems.Select(device => device.DeviceID).Distinct().ToList();
                    // The deduplicated ID list is joined to the Device table so that only existing
                    // devices, with their names, reach the dictionary.
                    accessibleDeviceIDs = (from deviceID in deviceIDs
                                           join device in context.Device
                                           on deviceID equals device.ID
                                           select new { device.ID, device.Name }).ToDictionary(x => x.ID, x => x.Name);
                }
                else
                {
                    accessibleDeviceIDs = new Dictionary<int, string>();
                }
            }
            else
            {
                accessibleDeviceIDs = context.Device.Select(device => new {device.ID, device.Name}).ToDictionary(x => x.ID, x => x.Name);
            }

            return accessibleDeviceIDs;
        }

        /// <summary>
        /// Follows the same access rules as ListAccessibleDeviceIDsAndNames, but returns only
        /// distinct IDs and reads the Device table only when there is no identity.
        /// </summary>
        private IList<int> ListAccessibleDeviceIDs(WindowsIdentity identity, ZenveVikEntities context)
        {
            IList<int> accessibleDeviceIDs;
            if (identity != null)
            {
                var profileIDs = permissionManager.ListProfileIDs("ListDeviceInfos", identity);

                if (profileIDs.Any())
                {
                    var deviceIDs = permissionManager.ListProfileDeviceAccessItems(profileIDs).Select(device => device.DeviceID);
                    accessibleDeviceIDs = deviceIDs.Distinct().ToList();
                }
                else
                {
                    accessibleDeviceIDs = new List<int>();
                }
            }
            else
            {
                accessibleDeviceIDs = context.Device.Select(device => device.ID).ToList();
            }

            return accessibleDeviceIDs;
        }

        /// <summary>
        /// Changes and returns the given request, or a new one when null. A missing or empty sort
        /// order becomes FullName ascending.
        /// </summary>
        private DataRequest PrepareDataRequest(DataRequest dataRequest)
        {
            if (dataRequest == null)
            {
                dataRequest = new DataRequest();
            }

            if (dataRequest.SortOrder == null || dataRequest.SortOrder.Count == 0)
            {
                dataRequest.SortOrder = new List<OrderDefinition<string>>
                                           {
                                               new OrderDefinition<string>
                                                  {
                                                      PropertyName = UserFilterProperty.FullName.ToString(),
                                                      SortOrder = SortOrder.Ascending
                                                  }
                                               };
            }

            if (dataRequest.FieldFilters == null)
            {
                dataRequest.FieldFilters = new List<FilterSet>();
            }
            return dataRequest;
        }

        /// <summary>
        /// Collects the integer values of ResourceID conditions. A value that does not cast to int,
        /// such as one boxed as long or string, throws inside the empty catch and is skipped.
        /// </summary>
        private IList<int> GetFilteredUserIDs(DataRequest dataRequest)
        {
            var filteredUserIDs = new List<int>();
            if(dataRequest.SearchFilter == null)
            {
                filteredUserIDs = new List<int>();
            }
            else
            {
                foreach (var filter in dataRequest.SearchFilter.GetAndRemoveFiltersByPropertyName(UserFilterProperty.ResourceID.ToString(), true))
                {
                    try
                    {
                        filteredUserIDs.Add((int)filter.Value);
                    }
                    catch { }
                }
            }
            return filteredUserIDs;
        }

        #endregion Protected methods
    }
}
