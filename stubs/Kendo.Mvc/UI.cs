// Stand-in for Kendo.Mvc (Kendo UI for ASP.NET MVC), which is not served: the grid request and
// result, the [DataSourceRequest] binding and the tree view / drop-down item models.
using System.Collections;
using System.Collections.Generic;
using System.Web.Mvc;
using Kendo.Mvc.Infrastructure;

namespace Kendo.Mvc.UI
{
    /// <summary>
    /// A grid's read request: 1-based page, page size (0 = no paging), sorts and filters.
    /// </summary>
    public class DataSourceRequest
    {
        public DataSourceRequest()
        {
            Page = 1;
            Sorts = new List<SortDescriptor>();
            Filters = new List<IFilterDescriptor>();
        }

        public int Page { get; set; }

        public int PageSize { get; set; }

        public IList<SortDescriptor> Sorts { get; set; }

        public IList<IFilterDescriptor> Filters { get; set; }
    }

    /// <summary>
    /// Binds a DataSourceRequest from the grid's request fields (page, pageSize, sort, filter).
    /// </summary>
    public class DataSourceRequestAttribute : CustomModelBinderAttribute
    {
        public override IModelBinder GetBinder()
        {
            return new DataSourceRequestModelBinder();
        }
    }

    /// <summary>
    /// What a grid reads back: one page of rows and the number of rows matching the filter.
    /// </summary>
    public class DataSourceResult
    {
        public IEnumerable Data { get; set; }

        public int Total { get; set; }
    }

    public class TreeViewItemModel
    {
        public TreeViewItemModel()
        {
            Items = new List<TreeViewItemModel>();
            ImageHtmlAttributes = new Dictionary<string, string>();
        }

        public string Text { get; set; }

        public bool Expanded { get; set; }

        public string ImageUrl { get; set; }

        public IDictionary<string, string> ImageHtmlAttributes { get; set; }

        public List<TreeViewItemModel> Items { get; set; }
    }

    public class DropDownListItem
    {
        public string Text { get; set; }

        public string Value { get; set; }
    }
}
