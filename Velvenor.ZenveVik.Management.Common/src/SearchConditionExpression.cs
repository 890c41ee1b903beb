using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Velvenor.ZenveVik.Management.Common
{
    /// <summary>
    /// Defines a set of filters and the logical operator that combines them.
    /// </summary>
    [DataContract]
    public class SearchConditionExpression
    {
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
    }
}
