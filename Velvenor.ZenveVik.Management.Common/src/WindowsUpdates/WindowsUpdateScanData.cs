using System;
using System.Runtime.Serialization;

namespace Velvenor.ZenveVik.Management.Common.WindowsUpdates
{
    /// <summary>
    /// Provides information about last software updates scan on device.
    /// </summary>
    [DataContract]
    public class WindowsUpdateScanData
    {
        /// <summary>
        /// Creates new instance of <see cref="WindowsUpdateScanData"/>.
        /// </summary>
        public WindowsUpdateScanData()
        {
        }

        /// <summary>
        /// Gets or sets the device software updates scan time.  
        /// </summary>
        [DataMember]
        public DateTime LastScanTime { get; set; }

        /// <summary>
        /// Gets or sets the device software updates scan state.  
        /// </summary>
        [DataMember]
        public WindowsUpdateScanState LastScanState { get; set; }

        /// <summary>
        /// Gets or sets the last status message detail (LastStatusMessageID + 300000).  
        /// </summary>
        [DataMember]
        public int? LastStatusMessageID { get; set; }

        /// <summary>
        /// Gets or sets the last status message name (CCM_UpdatesStore.LastErrorCode + 650000). 
        /// </summary>
        [DataMember]
        public string LastStatusMessageName { get; set; }

        /// <summary>
        /// Gets or sets the last WUA version (CCM_UpdatesStore.LastWUAVersion).  
        /// </summary>
        [DataMember]
        public string LastWuaVersion { get; set; }

        /// <summary>
        /// Gets or sets the last CSP package location (CCM_UpdatesStore.LastWUAContentLocation).  
        /// </summary>
        [DataMember]
        public string LastScanPackageLocation { get; set; }

        /// <summary>
        /// Gets or sets the last CSP package version (CCM_UpdatesStore.LastWUAContentVersion).  
        /// </summary>
        [DataMember]
        public int? LastScanPackageVersion { get; set; }
    }
}
