using System;
using System.Runtime.Serialization;

namespace Velvenor.ZenveVik.Management.Common.WindowsUpdates
{
    /// <summary>
    /// Provides compliance information for Windows updates managed by SCCM.
    /// </summary>
    [DataContract]
    public class WindowsUpdateComplianceData
    {
        /// <summary>
        /// Creates new instance of <see cref="WindowsUpdateComplianceData"/>.
        /// </summary>
        public WindowsUpdateComplianceData()
        {
        }

        /// <summary>
        /// Gets or sets the global compliance state.  
        /// </summary>
        [DataMember]
        public WindowsUpdateComplianceState ComplianceStateGlobal { get; set; }

        /// <summary>
        /// Gets or sets the company compliance state.  
        /// </summary>
        [DataMember]
        public WindowsUpdateComplianceState ComplianceStateCompany { get; set; }

        /// <summary>
        /// Gets or sets the global compliance value.  
        /// <remarks>If <see cref="ComplianceStateGlobal"/> has value greater than 0, this value is set to -1 (not applicable), because the meaning of update compliance is different.</remarks>
        /// </summary>
        [DataMember]
        public int ComplianceValueGlobal { get; set; }

        /// <summary>
        /// Gets or sets the company compliance value.  
        /// <remarks>If <see cref="ComplianceStateCompany"/> has value greater than 0, this value is set to -1 (not applicable), because the meaning of update compliance is different.</remarks>
        /// </summary>
        [DataMember]
        public int ComplianceValueCompany { get; set; }

        /// <summary>
        /// Gets or sets the refresh time.  
        /// </summary>
        [DataMember]
        public DateTime RefreshTime { get; set; }
    }
}
