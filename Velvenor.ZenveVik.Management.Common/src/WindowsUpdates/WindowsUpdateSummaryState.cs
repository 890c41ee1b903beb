using System.Runtime.Serialization;

namespace Velvenor.ZenveVik.Management.Common.WindowsUpdates
{
    /// <summary>
    /// Provides summary information about Windows update compliance state.
    /// </summary>
    [DataContract]
    public class WindowsUpdateSummaryState
    {
        /// <summary>
        /// Creates new instance of <see cref="WindowsUpdateSummaryState"/>.
        /// </summary>
        public WindowsUpdateSummaryState()
        {
        }

        /// <summary>
        /// Gets or sets the information about Windows update compliance.  
        /// </summary>
        [DataMember]
        public WindowsUpdateComplianceData WindowsUpdateComplianceData { get; set; }
    }
}
