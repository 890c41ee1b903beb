using System.Runtime.Serialization;
using Velvenor.ZenveVik.Management.Common.Devices;
using Velvenor.ZenveVik.Management.Common.Software;
using Velvenor.ZenveVik.Management.Common.Staging;
using Velvenor.ZenveVik.Management.Common.Users;
using Velvenor.ZenveVik.Management.Common.WindowsUpdates;

namespace Velvenor.ZenveVik.Management.Common
{
    /// <summary>
    /// Defines a single search condition on a property.
    /// </summary>
    [DataContract]
    [KnownType(typeof(DeviceState))]
    [KnownType(typeof(StagingSummaryState))]
    [KnownType(typeof(SoftwareSummaryState))]
    [KnownType(typeof(WindowsUpdateComplianceState))]
    [KnownType(typeof(SummaryState))]
    public class Filter
    {
        /// <summary>
        /// Gets or sets the name of the property to filter on.
        /// </summary>
        [DataMember]
        public string PropertyName { get; set; }

        /// <summary>
        /// Gets or sets the filter option.
        /// </summary>
        [DataMember]
        public FilterOption Option { get; set; }

        /// <summary>
        /// Gets or sets the value to filter by.
        /// </summary>
        [DataMember]
        public object Value { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the case should be ignored.
        /// </summary>
        [DataMember]
        public bool IgnoreCase { get; set; }

        /// <summary>
        /// Value is formatted with its own ToString, so enum values appear by name and null appears
        /// empty.
        /// </summary>
        public override string ToString()
        {
            return string.Format("PropertyName='{0}', Option='{1}', Value='{2}', IgnoreCase='{3}'", PropertyName, Option, Value, IgnoreCase);
        }
    }
}
