using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Velvenor.ZenveVik.Management.Common.WindowsUpdates
{
    /// <summary>
    /// Provides information about Windows update compliance for single Windows update for all devices.
    /// </summary>
    [DataContract]
    public class WindowsUpdateComplianceInfo
    {
        /// <summary>
        /// Creates new instance of <see cref="WindowsUpdateComplianceInfo"/>.
        /// </summary>
        public WindowsUpdateComplianceInfo()
        {
        }

        /// <summary>
        /// Gets or sets the global compliance items for selected Windows update.  
        /// </summary>
        [DataMember]
        public IEnumerable<WindowsUpdateComplianceItem> GlobalComplianceItems { get; set; }

        /// <summary>
        /// Gets or sets the company compliance items for selected Windows update.  
        /// </summary>
        [DataMember]
        public IEnumerable<WindowsUpdateComplianceItem> CompanyComplianceItems { get; set; }
    }
}
