using System.Runtime.Serialization;

namespace Velvenor.ZenveVik.Management.Common.WindowsUpdates
{
    /// <summary>
    /// Provides information about number of device per compliance value for single Windows update.
    /// </summary>
    [DataContract]
    public class WindowsUpdateComplianceItem
    {
        /// <summary>
        /// Creates new instance of <see cref="WindowsUpdateComplianceItem"/>.
        /// </summary>
        public WindowsUpdateComplianceItem()
        {
        }

        /// <summary>
        /// Gets or sets the range value.  
        /// </summary>
        [DataMember]
        public RangeValue RangeValue { get; set; }

        /// <summary>
        /// Gets or sets number of devices for given range of compliance.  
        /// </summary>
        [DataMember]
        public int NumDevices { get; set; }
    }
}
