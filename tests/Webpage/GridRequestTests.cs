/*
 * Checks how the web console's DeviceManager.ListDeviceInfos turns a Kendo grid request into the
 * DataRequest it hands the server. SendToServer chains two RealProxy fakes: a server whose every
 * member returns a fake device manager, and a device manager that captures its call's first
 * argument. Each test then inspects exactly what would have been sent, without a running server.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Kendo.Mvc;
using Kendo.Mvc.UI;
using Velvenor.ZenveVik.Management.Common;
using Velvenor.ZenveVik.Management.Common.Devices;
using Velvenor.ZenveVik.Management.Core;
using Velvenor.ZenveVik.Management.Webpage.Models.Managers;
using Xunit;

namespace Velvenor.ZenveVik.Tests.Webpage
{
    /// <summary>
    /// A device grid's request (page, column filters, sorts) becoming the server's DataRequest
    /// (DeviceManager.ListDeviceInfos through FilterHelper, FilterExtension and SortExtension).
    /// </summary>
    public class GridRequestTests
    {
        private static DataRequest SendToServer(DataSourceRequest request, string searchString = null)
        {
            DataRequest sent = null;
            var deviceManager = new Fake<IDeviceManager>(call =>
            {
                // Whichever device manager method the code under test calls, its first argument is
                // taken as the request, and an empty result is answered.
                sent = (DataRequest)call.Args[0];
                return new ListResult<DeviceInfo> { Items = new List<DeviceInfo>(), NumItemsFiltered = 0 };
            });
            // Every server member, whatever is asked of it, returns the same device manager fake.
            var server = new Fake<IZenveVikServer>(call => deviceManager.Instance);

            DeviceManager.ListDeviceInfos(server.Instance, searchString, false, request);
            return sent;
        }

        [Fact]
        public void GridPageFiltersAndSortsBecomeTheServersRequest()
        {
            // An Or composite of two Name conditions checks that the operator and the order of the
            // conditions both survive the conversion.
            var nameFilter = new CompositeFilterDescriptor { LogicalOperator = FilterCompositionLogicalOperator.Or };
            nameFilter.FilterDescriptors.Add(new FilterDescriptor("Name", FilterOperator.StartsWith, "lab"));
            nameFilter.FilterDescriptors.Add(new FilterDescriptor("Name", FilterOperator.EndsWith, "pc"));
            var request = new DataSourceRequest { Page = 3, PageSize = 20 };
            request.Filters.Add(nameFilter);
            request.Filters.Add(new FilterDescriptor("MacAddress", FilterOperator.DoesNotContain, "00:11"));
            request.Sorts.Add(new SortDescriptor("Name", ListSortDirection.Descending));
            request.Sorts.Add(new SortDescriptor("DeviceTypeName", ListSortDirection.Ascending));

            var sent = SendToServer(request);

            // Page 3 of 20 rows skips the first two pages: (3 - 1) * 20 = 40.
            Assert.Equal(40, sent.Skip);
            Assert.Equal(20, sent.Take);
            // The Or composite becomes one filter set and the standalone MacAddress filter a
            // second, in the order the grid added them.
            var sets = sent.FieldFilters.ToList();
            Assert.Equal(2, sets.Count);
            Assert.Equal(LogicalOperator.Or, sets[0].LogicalOperator);
            Assert.Equal(new[] { FilterOption.StartsWith, FilterOption.EndsWith }, sets[0].Filters.Select(f => f.Option).ToArray());
            Assert.Equal(new object[] { "lab", "pc" }, sets[0].Filters.Select(f => f.Value));
            // DoesNotContain is sent on the untransformed column, and the server drops the rows
            // that contain the text.
            var mac = Assert.Single(sets[1].Filters);
            Assert.Equal("MacAddress", mac.PropertyName);
            var rows = new[] { new DeviceInfo { Name = "a", MacAddress = "00:11:22" }, new DeviceInfo { Name = "b", MacAddress = "00:22:33" } };
            Assert.Equal("b", Assert.Single(rows.Filter(sets[1])).Name);
            // Sorts keep their order, so Name is the primary sort and DeviceTypeName only breaks
            // ties.
            Assert.Equal(new[] { "Name", "DeviceTypeName" }, sent.SortOrder.Select(o => o.PropertyName));
            Assert.Equal(new[] { SortOrder.Descending, SortOrder.Ascending }, sent.SortOrder.Select(o => o.SortOrder).ToArray());
        }

        [Fact]
        public void SearchLineTheParserRefusesListsWithoutASearchFilter()
        {
            // A search line ending right after the equals sign gives no search filter, yet the
            // list request is still sent.
            Assert.Null(SendToServer(new DataSourceRequest { Page = 1, PageSize = 20 }, "name=").SearchFilter);
        }

        [Fact]
        public void StateColumnsAreSentAsTheServersStatesAndPaths()
        {
            var request = new DataSourceRequest { Page = 1, PageSize = 10 };
            request.Filters.Add(new FilterDescriptor("DeviceState", FilterOperator.IsEqualTo, "synchronized"));
            request.Filters.Add(new FilterDescriptor("StagingState", FilterOperator.IsEqualTo, "no such state"));
            request.Filters.Add(new FilterDescriptor("WindowsUpdateCompanyComplianceValue", FilterOperator.IsGreaterThanOrEqualTo, 80m));

            // Each standalone grid filter makes a set of its own, so flattening yields them in the
            // order they were added.
            var filters = SendToServer(request).FieldFilters.SelectMany(s => s.Filters).ToList();

            // The grid's text "synchronized" arrives as DeviceState.Compliant, and a text that
            // names no state maps to Unknown instead of failing.
            Assert.Equal(DeviceState.Compliant, filters[0].Value);
            Assert.Equal(Velvenor.ZenveVik.Management.Common.Staging.StagingSummaryState.Unknown, filters[1].Value);
            // The compliance column is sent as a property path into the summary state, with its
            // operator mapped to GreaterThanOrEqual.
            Assert.Equal("WindowsUpdateSummaryState.WindowsUpdateComplianceData.ComplianceValueCompany", filters[2].PropertyName);
            Assert.Equal(80, filters[2].Value);
            Assert.Equal(FilterOption.GreaterThanOrEqual, filters[2].Option);
        }
    }
}
