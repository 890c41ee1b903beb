// Stand-in for Kendo.Mvc (Kendo UI for ASP.NET MVC), which is not served: applies a grid request's
// filters, sorts and paging to a list of rows.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using Kendo.Mvc.UI;

namespace Kendo.Mvc.Extensions
{
    public static class QueryableExtensions
    {
        /// <summary>
        /// Filters (top-level descriptors joined with And), sorts in descriptor order, then takes
        /// the requested page; Total is the number of rows left after filtering.
        /// </summary>
        public static DataSourceResult ToDataSourceResult<T>(this IEnumerable<T> enumerable, DataSourceRequest request)
        {
            IEnumerable<T> rows = enumerable ?? Enumerable.Empty<T>();

            if (request.Filters != null && request.Filters.Any())
            {
                rows = rows.Where(row => request.Filters.All(filter => Matches(row, filter)));
            }

            var filtered = rows.ToList();
            IEnumerable<T> ordered = filtered;

            if (request.Sorts != null && request.Sorts.Any())
            {
                IOrderedEnumerable<T> sorted = null;
                foreach (var sort in request.Sorts)
                {
                    Func<T, object> key = row => GetMemberValue(row, sort.Member);
                    bool descending = sort.SortDirection == ListSortDirection.Descending;
                    if (sorted == null)
                    {
                        sorted = descending ? filtered.OrderByDescending(key, Comparer<object>.Default) : filtered.OrderBy(key, Comparer<object>.Default);
                    }
                    else
                    {
                        sorted = descending ? sorted.ThenByDescending(key, Comparer<object>.Default) : sorted.ThenBy(key, Comparer<object>.Default);
                    }
                }
                ordered = sorted;
            }

            if (request.PageSize > 0)
            {
                ordered = ordered.Skip((Math.Max(request.Page, 1) - 1) * request.PageSize).Take(request.PageSize);
            }

            return new DataSourceResult
            {
                Data = ordered.ToList(),
                Total = filtered.Count
            };
        }

        private static bool Matches(object row, IFilterDescriptor filter)
        {
            var composite = filter as CompositeFilterDescriptor;
            if (composite != null)
            {
                return composite.LogicalOperator == FilterCompositionLogicalOperator.Or
                    ? composite.FilterDescriptors.Any(inner => Matches(row, inner))
                    : composite.FilterDescriptors.All(inner => Matches(row, inner));
            }

            var simple = (FilterDescriptor)filter;
            var value = GetMemberValue(row, simple.Member);

            switch (simple.Operator)
            {
                case FilterOperator.Contains:
                    return Text(value).IndexOf(Text(simple.Value), StringComparison.OrdinalIgnoreCase) >= 0;
                case FilterOperator.DoesNotContain:
                    return Text(value).IndexOf(Text(simple.Value), StringComparison.OrdinalIgnoreCase) < 0;
                case FilterOperator.StartsWith:
                    return Text(value).StartsWith(Text(simple.Value), StringComparison.OrdinalIgnoreCase);
                case FilterOperator.EndsWith:
                    return Text(value).EndsWith(Text(simple.Value), StringComparison.OrdinalIgnoreCase);
                case FilterOperator.IsEqualTo:
                    return Compare(value, simple.Value) == 0;
                case FilterOperator.IsNotEqualTo:
                    return Compare(value, simple.Value) != 0;
                case FilterOperator.IsLessThan:
                    return Compare(value, simple.Value) < 0;
                case FilterOperator.IsLessThanOrEqualTo:
                    return Compare(value, simple.Value) <= 0;
                case FilterOperator.IsGreaterThan:
                    return Compare(value, simple.Value) > 0;
                case FilterOperator.IsGreaterThanOrEqualTo:
                    return Compare(value, simple.Value) >= 0;
                // IsContainedIn has no case here, so a filter using it ends up here and matches no
                // row. Kendo evaluates IsContainedIn by testing whether the member's value lies in
                // the filter value.
                default:
                    return false;
            }
        }

        private static string Text(object value)
        {
            return value == null ? string.Empty : Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Brings the filter value to the row value's type first (a grid sends numbers for enums
        /// and decimals for ints); strings compare without regard to case.
        /// </summary>
        private static int Compare(object rowValue, object filterValue)
        {
            if (rowValue == null || filterValue == null)
            {
                return rowValue == null ? (filterValue == null ? 0 : -1) : 1;
            }

            var type = rowValue.GetType();
            object converted;
            if (type.IsEnum)
            {
                converted = filterValue is string
                    ? Enum.Parse(type, (string)filterValue, true)
                    : Enum.ToObject(type, Convert.ToInt64(filterValue, CultureInfo.InvariantCulture));
            }
            else if (type == typeof(Guid))
            {
                converted = filterValue is Guid ? filterValue : Guid.Parse(Text(filterValue));
            }
            else
            {
                converted = Convert.ChangeType(filterValue, type, CultureInfo.InvariantCulture);
            }

            if (rowValue is string)
            {
                return string.Compare((string)rowValue, (string)converted, StringComparison.OrdinalIgnoreCase);
            }
            return Comparer<object>.Default.Compare(rowValue, converted);
        }

        /// <summary>
        /// Reads a property, following dotted paths ("Device.Name"); a null on the way gives null.
        /// </summary>
        private static object GetMemberValue(object row, string member)
        {
            object current = row;
            foreach (var name in member.Split('.'))
            {
                if (current == null)
                {
                    return null;
                }
                var property = current.GetType().GetProperty(name);
                if (property == null)
                {
                    throw new ArgumentException("No member " + member + " on " + row.GetType().Name);
                }
                current = property.GetValue(current, null);
            }
            return current;
        }
    }
}
