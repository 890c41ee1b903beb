using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Velvenor.ZenveVik.Management.Common.WindowsUpdates
{
    /// <summary>
    /// Provides information about Windows update.
    /// </summary>
    [DataContract]
    public class WindowsUpdateData
    {
        /// <summary>
        /// Creates new instance of <see cref="WindowsUpdateData"/>.
        /// </summary>
        public WindowsUpdateData()
        {
        }
            
        /// <summary>
        /// Gets or sets the configuration item identifier (CI_ID).
        /// </summary>  
        [DataMember]
        public int ConfigurationItemID { get; set; }

        /// <summary>
        /// Gets or sets the update name.  
        /// </summary>
        [DataMember]
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the update group names which update is member of.  
        /// </summary>
        [DataMember]
        public ICollection<string> UpdateGroupNames { get; set; }

        /// <summary>
        /// Gets or sets the vendor name.  
        /// </summary>
        [DataMember]
        public string VendorName { get; set; }

        /// <summary>
        /// Gets or sets the article identifier.  
        /// </summary>
        [DataMember]
        public string ArticleID { get; set; }

        /// <summary>
        /// Gets or sets the bulletin identifier.
        /// </summary>
        [DataMember]
        public string BulletinID { get; set; }

        /// <summary>
        /// Gets or sets the update description.  
        /// </summary>
        [DataMember]
        public string Description { get; set; }

        /// <summary>
        /// Gets or sets the information URL.  
        /// </summary>
        [DataMember]
        public string InfoUrl { get; set; }

        /// <summary>
        /// Gets or sets the update classification.  
        /// </summary>
        [DataMember]
        public WindowsUpdateClassification Classification { get; set; }

        /// <summary>
        /// Gets or sets the severity of the update.  
        /// </summary>
        [DataMember]
        public WindowsUpdateSeverity Severity { get; set; }

        /// <summary>
        /// Gets or sets the date and time of release or revision.  
        /// </summary>
        [DataMember]
        public DateTime DateReleasedOrRevised { get; set; }

        /// <summary>
        /// Gets or sets the last status check time.  
        /// </summary>
        [DataMember]
        public DateTime LastStatusCheckTime { get; set; }

        /// <summary>
        /// Gets or sets the last error code.  
        /// </summary>
        [DataMember]
        public int? LastErrorCode { get; set; }

        /// <summary>
        /// Gets or sets the update state.  
        /// </summary>
        [DataMember]
        public WindowsUpdateState State { get; set; }

        /// <summary>
        /// Gets or sets a value whether the update has been installed.  
        /// </summary>
        [DataMember]
        public bool Installed { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the update has been deployed.  
        /// </summary>
        [DataMember]
        public bool Deployed { get; set; }
    }
}
