/*
 * Static helpers that query and update users through the server's UserManager and convert the
 * results into web view models. The list methods build one DataRequest from up to three sources: a
 * free-text search string parsed into a search filter, Kendo grid filters and sorts, and paging
 * taken from the grid request, with a default of the first 20 items. ListUsers maps grid filter
 * fields through a property transformation table, while ListUserInfos passes an empty one. Lookup
 * by IDs builds an OR of equality filters, and saving primary devices reports its outcome as a
 * RequestResultViewModel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using log4net;
using Velvenor.ZenveVik.Management.Common;
using Velvenor.ZenveVik.Management.Common.Permissions;
using Velvenor.ZenveVik.Management.Common.Users;
using Velvenor.ZenveVik.Management.Webpage.Helpers;
using Velvenor.ZenveVik.Management.Webpage.Models.ViewModels;
using Kendo.Mvc.UI;
using Velvenor.ZenveVik.Management.Lang.Resources;
using Kendo.Mvc;

namespace Velvenor.ZenveVik.Management.Webpage.Models.Managers
{
    internal class UserManager
    {
        #region Private Members

        private static readonly ILog Log = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

        #endregion

        #region Public Methods

        public static IEnumerable<UserInfo> GetUserInfosByID(List<int> ids, IZenveVikServer zenveVikServer)
        {
            ListResult<Common.Users.UserInfo> items = null;
            // Null or empty ids skip the server call and yield an empty list.
            if (ids != null && ids.Any())
            {
                var userIDFilters = new List<Filter>();
                foreach (var i in ids)
                {
                    // Each ID adds one exact, case-sensitive ResourceID match. For example, ids 5
                    // and 9 give ResourceID = 5 OR ResourceID = 9.
                    userIDFilters.Add(new Filter() { PropertyName = UserFilterProperty.ResourceID.ToString(), Value = i, Option = FilterOption.Equal, IgnoreCase = false });
                }

                var filterSet = new FilterSet() { Filters = userIDFilters, LogicalOperator = LogicalOperator.Or };
                // Reading starts at the first item, and Take equals the number of IDs, duplicates
                // included.
                var dataRequest = new DataRequest() { SearchFilter = filterSet, Skip = 0, Take = ids.Count };
                items = zenveVikServer.UserManager.ListUserInfos(dataRequest);
            }

            var userInfos = new List<UserInfo>();
            // If the server returned a result with null Items, this guard still returns the empty
            // list.
            if (items != null && items.Items != null)
            {
                foreach (var i in items.Items)
                {
                    var userInfo = UserInfo.ConvertFromServiceObject(i);
                    userInfos.Add(userInfo);
                }
            }

            return userInfos;
        }

        public static ListResult<UserInfo> ListUserInfos(IZenveVikServer zenveVikServer, string searchString = null, bool useOrToCombineSearchCriterias = false, DataSourceRequest dataSourceRequest = null)
        {
            Log.Debug("ListUserInfos");

            FilterSet searchFilter = null;
            List<FilterSet> fieldFilters = null;
            IList<OrderDefinition<string>> sortOrder = null;
            // Without a grid request, these defaults fetch the first 20 matching items.
            int skip = 0;
            int take = 20;

            if (!string.IsNullOrEmpty(searchString))
            {
                var searchCondition = BuildSearchConditionExpression(searchString, useOrToCombineSearchCriterias);
                // A null condition means parsing failed or produced nothing, and the listing then
                // goes on with no search filter instead of failing.
                if (searchCondition != null)
                {
                    searchFilter = new FilterSet() { Filters = searchCondition.Filters, LogicalOperator = searchCondition.LogicalOperator };
                }
            }

            if ((dataSourceRequest != null))
            {
                if (dataSourceRequest.Filters != null && dataSourceRequest.Filters.Any())
                {
                    // An empty transformation table is passed here, unlike ListUsers, which
                    // supplies GetUserPropertyTransformations.
                    var filterCreator = FilterHelper.GetFilterCreator(new Dictionary<string, PropertyTransformation>());
                    fieldFilters = FilterHelper.CreateFilterSets(dataSourceRequest.Filters, filterCreator);
                }

                if (dataSourceRequest.Sorts != null && dataSourceRequest.Sorts.Any())
                {
                    sortOrder = dataSourceRequest.Sorts.ToOrderDefinition();
                }

                // Grid pages are 1-based. For example, page 3 with page size 20 gives skip (3 - 1)
                // * 20 = 40 and take 20.
                skip = (dataSourceRequest.Page - 1) * dataSourceRequest.PageSize;
                take = dataSourceRequest.PageSize;
            }

            var dataRequest = new DataRequest() { SearchFilter = searchFilter, FieldFilters = fieldFilters, SortOrder = sortOrder, Skip = skip, Take = take };
            var items = zenveVikServer.UserManager.ListUserInfos(dataRequest);

            var userList = new ListResult<UserInfo>();
            // AsOrdered keeps the server's item order while conversion runs in parallel, so a
            // sorted page stays sorted.
            userList.Items = items.Items.AsParallel().AsOrdered()
                .Select(userInfo => UserInfo.ConvertFromServiceObject(userInfo))
                .ToList();
            // The filtered count is copied unchanged from the server result rather than counted
            // from the converted page.
            userList.NumItemsFiltered = items.NumItemsFiltered;

            Log.Debug("ListUserInfos finished");

            return userList;
        }

        public static ListResult<User> ListUsers(IZenveVikServer zenveVikServer, string searchString = null, bool useOrToCombineSearchCriterias = false, DataSourceRequest dataSourceRequest = null)
        {
            Log.Debug("ListUsers");

            FilterSet searchFilter = null;
            List<FilterSet> fieldFilters = null;
            IList<OrderDefinition<string>> sortOrder = null;
            int skip = 0;
            int take = 20;

            if (!string.IsNullOrEmpty(searchString))
            {
                var searchCondition = BuildSearchConditionExpression(searchString, useOrToCombineSearchCriterias);
                if (searchCondition != null)
                {
                    searchFilter = new FilterSet() { Filters = searchCondition.Filters, LogicalOperator = searchCondition.LogicalOperator };
                }
            }

            if ((dataSourceRequest != null))
            {
                if (dataSourceRequest.Filters != null && dataSourceRequest.Filters.Any())
                {
                    // Unlike ListUserInfos, filters here go through the user property
                    // transformations, so fields such as StagingSummaryState are redirected to
                    // nested server property paths.
                    var filterCreator = FilterHelper.GetFilterCreator(GetUserPropertyTransformations());
                    fieldFilters = FilterHelper.CreateFilterSets(dataSourceRequest.Filters, filterCreator);
                }

                if (dataSourceRequest.Sorts != null && dataSourceRequest.Sorts.Any())
                {
                    sortOrder = dataSourceRequest.Sorts.ToOrderDefinition();
                }

                skip = (dataSourceRequest.Page - 1) * dataSourceRequest.PageSize;
                take = dataSourceRequest.PageSize;
            }

            var dataRequest = new DataRequest() { SearchFilter = searchFilter, FieldFilters = fieldFilters, SortOrder = sortOrder, Skip = skip, Take = take };
            var items = zenveVikServer.UserManager.ListUsers(dataRequest);

            var userList = new ListResult<User>();
            userList.Items = items.Items.AsParallel().AsOrdered()
                .Select(user => User.ConvertFromServiceObject(user))
                .ToList();
            userList.NumItemsFiltered = items.NumItemsFiltered;

            Log.Debug("ListUsers finished");

            return userList;
        }

        /// <summary>
        /// Each entry pairs a key with a server property path and a value converter. The two
        /// summary-state entries convert the incoming value to int, cast it to the local enum and
        /// pass it through EnumConverter to the service enum, while NumberOfPrimaryDevices keeps
        /// its own name and only converts the value to int. For example, a filter value of 2 on
        /// StagingSummaryState becomes (SummaryState)2, converted to the service enum and applied
        /// to SummaryState.StagingSummaryState.
        /// </summary>
        private static IDictionary<string, PropertyTransformation> GetUserPropertyTransformations()
        {
            return new Dictionary<string, PropertyTransformation>
            {
                { "StagingSummaryState", new PropertyTransformation("SummaryState.StagingSummaryState", e => EnumConverter.ConvertToServiceEnum((SummaryState)Convert.ToInt32(e)))},
                { "WindowsUpdateSummaryState", new PropertyTransformation("SummaryState.WindowsUpdateComplianceStateCompany", e => EnumConverter.ConvertToServiceEnum((ComplianceState)Convert.ToInt32(e))) },
                { "NumberOfPrimaryDevices", new PropertyTransformation(nameof(User.NumberOfPrimaryDevices), e => Convert.ToInt32(e)) }
            };
        }

        public static User GetUser(int resourceID, IZenveVikServer zenveVikServer)
        {
            Log.Debug("GetUser");
            // The server result is converted straight into the User view model, and the debug
            // lines on either side bracket the call.
            var item = User.ConvertFromServiceObject(zenveVikServer.UserManager.GetUser(resourceID));
            Log.Debug("GetUser finished");
            return item;
        }

        public static RequestResultViewModel EditPrimaryDevices(User user, IZenveVikServer zenveVikServer)
        {
            var result = new RequestResultViewModel();

            try
            {
                // The whole user view model is converted and sent through UpdateUser, because
                // there is no separate call for primary devices.
                zenveVikServer.UserManager.UpdateUser(user.ToServiceObject());
                result.Status = RequestResultState.Success;
                result.Message = string.Format(GuiStrings.WAS_SAVED_SUCCESSFULLY, GuiStrings.USER + " " + user.UserName);
                // ObjectID and ObjectName are filled with the user's ID and name only on success.
                result.ObjectID = user.ID;
                result.ObjectName = user.UserName;
            }
            catch (EcmServerException ex)
            {
                result.Status = RequestResultState.Error;
                // The error message names the primary devices, while the success message above
                // names the user.
                result.Message = string.Format(GuiStrings.AN_ERROR_OCCURRED_WHEN_TRYING_TO_SAVE, GuiStrings.PRIMARY_DEVICES + " " + user.UserName);
                var error = ExceptionStrings.ResourceManager.GetString(ex.ErrorCode);
                result.ErrorMessage = !string.IsNullOrEmpty(error) ? error : ex.ErrorCode;
                Log.Warn(result.Message, ex);
            }
            catch (Exception ex)
            {
                result.Status = RequestResultState.Error;
                result.Message = string.Format(GuiStrings.AN_ERROR_OCCURRED_WHEN_TRYING_TO_SAVE, GuiStrings.PRIMARY_DEVICES + " " + user.UserName);
                result.ErrorMessage = ExceptionStrings.UNKNOWN_ERROR;
                // Unexpected exceptions are logged at Error level, while server exceptions above
                // are logged only at Warn.
                Log.Error(result.Message, ex);
            }

            return result;
        }

        #endregion

        #region Private Methods


        private static SearchConditionExpression BuildSearchConditionExpression(string searchString, bool useOrToCombineSearchCriterias)
        {
            SearchConditionExpression searchCondition = null;
            if (!string.IsNullOrEmpty(searchString))
            {
                try
                {
                    // The flag chooses Or or And to combine the parsed criteria. A parse exception
                    // is logged and swallowed, which leaves the result null.
                    searchCondition = UserSearchConditionArgumentParser.Instance.Parse(searchString, useOrToCombineSearchCriterias ? LogicalOperator.Or : LogicalOperator.And, true);
                }
                catch (Exception ex)
                {
                    Log.Warn("Exception occurred while parsing Search String " + searchString, ex);
                }
            }

            return searchCondition;
        }

        #endregion
    }
}
