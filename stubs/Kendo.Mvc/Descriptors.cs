// Stand-in for Kendo.Mvc (Kendo UI for ASP.NET MVC), which is not served: the filter and sort
// descriptors a grid request carries.
using System.Collections.Generic;
using System.ComponentModel;

namespace Kendo.Mvc
{
    /// <summary>
    /// Empty in this stub, unlike Kendo's IFilterDescriptor, which declares CreateFilterExpression;
    /// the stub's filtering reads the descriptor fields directly.
    /// </summary>
    public interface IFilterDescriptor
    {
    }

    public enum FilterOperator
    {
        IsLessThan,
        IsLessThanOrEqualTo,
        IsEqualTo,
        IsNotEqualTo,
        IsGreaterThanOrEqualTo,
        IsGreaterThan,
        StartsWith,
        EndsWith,
        Contains,
        IsContainedIn,
        DoesNotContain
    }

    public enum FilterCompositionLogicalOperator
    {
        And,
        Or
    }

    public class FilterDescriptor : IFilterDescriptor
    {
        public FilterDescriptor(string member, FilterOperator filterOperator, object value)
        {
            Member = member;
            Operator = filterOperator;
            Value = value;
        }

        public string Member { get; set; }

        public FilterOperator Operator { get; set; }

        public object Value { get; set; }
    }

    public class CompositeFilterDescriptor : IFilterDescriptor
    {
        public CompositeFilterDescriptor()
        {
            FilterDescriptors = new List<IFilterDescriptor>();
        }

        public FilterCompositionLogicalOperator LogicalOperator { get; set; }

        public IList<IFilterDescriptor> FilterDescriptors { get; set; }
    }

    public class SortDescriptor
    {
        public SortDescriptor(string member, ListSortDirection sortDirection)
        {
            Member = member;
            SortDirection = sortDirection;
        }

        public string Member { get; set; }

        public ListSortDirection SortDirection { get; set; }
    }
}
