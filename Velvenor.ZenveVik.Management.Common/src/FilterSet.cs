using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace Velvenor.ZenveVik.Management.Common
{
    /// <summary>
    /// Defines a search condition and how to logically, combine this with other search-conditions on the server side.
    /// </summary>
    [DataContract]
    public class FilterSet
    {
        /// <summary>
        /// Creates a new <see cref="FilterSet"/>.
        /// </summary>
        public FilterSet()
        {
            // Starts empty so callers can add filters without a null check.
            this.Filters = new List<Filter>();
        }

        /// <summary>
        /// Gets or sets the filters.
        /// </summary>
        [DataMember]
        public IList<Filter> Filters { get; set; }

        /// <summary>
        /// Gets or sets the logical operator.
        /// </summary>
        [DataMember]
        public LogicalOperator LogicalOperator { get; set; }

        /// <summary>
        /// Gets all Filters in the List and removes them from the parent <see cref="FilterSet.Filters"/>.
        /// </summary>
        /// <param name="propertyName">The name of the property that the filter is related to.</param>
        /// <param name="allOrFiltersMustMatch">If true and the logical operator is set to OR, the filters are returned and removed only
        /// if all of them have the given property name; otherwise only the filters with the given property name are returned and removed.</param>
        public IList<Filter> GetAndRemoveFiltersByPropertyName(string propertyName, bool allOrFiltersMustMatch = true)
        {
            // Matching ignores case; a filter with a null PropertyName throws here.
            Func<Filter, bool> isFilterPropertyNameCompliant = filter => filter.PropertyName.Equals(propertyName, StringComparison.InvariantCultureIgnoreCase);

            IList<Filter> filters;

            // For OR sets, removing only some conditions would change the meaning, so either all
            // filters are taken or none.
            if (this.LogicalOperator == LogicalOperator.Or && allOrFiltersMustMatch)
            {
                // An empty OR set passes All, so it returns the empty list and resets Filters.
                if (this.Filters.All(isFilterPropertyNameCompliant))
                {
                    // The original list is handed to the caller and replaced, not copied.
                    filters = this.Filters;
                    this.Filters = new List<Filter>();
                }
                else
                {
                    filters = new List<Filter>();
                }
            }
            else
            {
                // Both passes build new lists, so Filters becomes a new instance even when nothing
                // matched.
                filters = this.Filters.Where(isFilterPropertyNameCompliant).ToList();

                this.Filters = this.Filters.Where(filter => !isFilterPropertyNameCompliant(filter)).ToList();
            }

            return filters;
        }
    }
}
