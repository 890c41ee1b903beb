// Stand-in for the old System.Linq.Dynamic namespace: only the string OrderBy the product calls.
// The ordering string is parsed and applied by System.Linq.Dynamic.Core.
namespace System.Linq.Dynamic
{
    using System.Collections.Generic;

    public static class DynamicQueryable
    {
        /// <summary>
        /// Sorts by an ordering string such as "Name Ascending,ID Descending".
        /// </summary>
        public static IQueryable<T> OrderBy<T>(this IQueryable<T> source, string ordering, params object[] values)
        {
            return System.Linq.Dynamic.Core.DynamicQueryableExtensions.OrderBy(source, ordering, values);
        }

        /// <summary>
        /// Sorts an in-memory sequence by an ordering string.
        /// </summary>
        public static IEnumerable<T> OrderBy<T>(this IEnumerable<T> source, string ordering, params object[] values)
        {
            return OrderBy(source.AsQueryable(), ordering, values);
        }
    }
}
