namespace Velvenor.ZenveVik.Management.Core
{
    using System.Collections.Generic;
    using System.Linq;

    using Velvenor.ZenveVik.Management.Common;

    /// <summary>
    /// Contains LinQ extension methods for filtering.
    /// </summary>
    public static class FilterExtension
    {
        /// <summary>
        /// Extension method to filter the items using a list of filter sets.
        /// </summary>
        /// <typeparam name="T">The type to be filtered.</typeparam>
        /// <param name="items">The items to be filtered.</param>
        /// <param name="filters">The filters to filter on.</param>
        /// <returns>The filtered items.</returns>
        public static IEnumerable<T> Filter<T>(this IEnumerable<T> items, IEnumerable<FilterSet> filters)
        {
            // Each non-empty set is applied as its own Where, so sets combine with AND; inside a
            // set, the set's LogicalOperator joins its filters. A null list returns the items
            // unchanged.
            if (filters != null)
            {
                // A set with no filters is skipped so it does not build an empty expression. A set
                // whose Filters is null throws here.
                var setsWithFilters = filters.Where(filterSet => filterSet.Filters.Any());
                foreach (var filterSet in setsWithFilters)
                {
                    // Compiled once per set rather than once per item; the Where stays lazy until
                    // the result is enumerated.
                    var compiledFilter = ExpressionBuilder.GetExpression<T>(filterSet.Filters, filterSet.LogicalOperator).Compile();
                    items = items.Where(compiledFilter);
                }
            }
            
            return items;
        }

        /// <summary>
        /// Extension method to filter the items using a filter set.
        /// </summary>
        /// <typeparam name="T">The type to be filtered.</typeparam>
        /// <param name="items">The items to be filtered.</param>
        /// <param name="filter">The filters to filter on.</param>
        /// <returns>The filtered items.</returns>
        public static IEnumerable<T> Filter<T>(this IEnumerable<T> items, FilterSet filter)
        {
            // A null set, null filters or an empty filter list leave the items unfiltered.
            if (filter != null && filter.Filters != null && filter.Filters.Any())
            {
                var compiledFilter = ExpressionBuilder.GetExpression<T>(filter.Filters, filter.LogicalOperator).Compile();
                items = items.Where(compiledFilter);
            }
            
            return items;
        }
    }
}
