using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Velvenor.ZenveVik.Management.Common
{
    /// <summary>
    /// Describes a request for a filtered, sorted and paged set of data.
    /// </summary>
    [DataContract]
    public class DataRequest
    {
        /// <summary>
        /// Creates a new <see cref="DataRequest"/> that skips no items and takes all items.
        /// </summary>
        public DataRequest()
        {
            // Defaults page over the whole set: nothing skipped and up to int.MaxValue items.
            Skip = 0;
            Take = int.MaxValue;
        }

        /// <summary>
        /// Gets or sets the search filter.
        /// </summary>
        [DataMember]
        public FilterSet SearchFilter { get; set; }

        /// <summary>
        /// Gets or sets the field filters.
        /// </summary>
        [DataMember]
        public IEnumerable<FilterSet> FieldFilters { get; set; }

        /// <summary>
        /// Gets or sets the sort order.
        /// </summary>
        [DataMember]
        public IList<OrderDefinition<string>> SortOrder { get; set; }

        /// <summary>
        /// Gets or sets the number of items to skip.
        /// </summary>
        [DataMember]
        public int Skip { get; set; }

        /// <summary>
        /// Gets or sets the number of items to take.
        /// </summary>
        [DataMember]
        public int Take { get; set; }
    }
}
