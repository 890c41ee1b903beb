using System.Runtime.Serialization;
using Velvenor.ZenveVik.Management.Common.Licensing;

namespace Velvenor.ZenveVik.Management.Common
{
    /// <summary>
    /// Provides information about the current state of the ECM Management server.
    /// </summary>
    [DataContract]
    public class ServerState
    {
        /// <summary>
        /// Counts default to zero and names to null until the server fills them.
        /// </summary>
        public ServerState()
        {
        }

        /// <summary>
        /// Gets or sets the license info.
        /// </summary>
        [DataMember]
        public LicenseInfo LicenseInfo { get; set; }

        /// <summary>
        /// Gets or sets the Server name of the ConfigMgr site server.
        /// </summary>
        [DataMember]
        public string SccmServerName { get; set; }

        /// <summary>
        /// Gets or sets the name of the ConfigMgr site.
        /// </summary>
        [DataMember]
        public string SccmSiteName { get; set; }

        /// <summary>
        /// Gets or sets the site code for the ConfigMgr site.
        /// </summary>
        [DataMember]
        public string SccmSiteCode { get; set; }

        /// <summary>
        /// Gets or sets the name of the database server.
        /// </summary>
        [DataMember]
        public string SqlServerName { get; set; }

        /// <summary>
        /// Gets or sets the name of the database.
        /// </summary>
        [DataMember]
        public string SqlDatabaseName { get; set; }

        /// <summary>
        /// Gets or sets the total number of discovered <see cref="Velvenor.ZenveVik.Management.Common.Device"/>. 
        /// </summary>
        [DataMember]
        public int TotalDeviceCount { get; set; }

        /// <summary>
        /// Gets or sets the number of devices that are managed by ECM (determined by presence of the ECM agent). 
        /// </summary>
        [DataMember]
        public int NumberOfManagedDevices { get; set; }

        /// <summary>
        /// Gets or sets the number of devices that has staging in progress.
        /// </summary>
        [DataMember]
        public int NumberOfDevicesWithStagingInProgress { get; set; }

        /// <summary>
        /// Gets or sets the number of devices that has staging errors.
        /// </summary>
        [DataMember]
        public int NumberOfDevicesWithStagingErrors { get; set; }

        /// <summary>
        /// Gets or sets the number of devices that is not synchronized with ECM at this ECM server. 
        /// </summary>
        [DataMember]
        public int NumberOfDevicesNotSync { get; set; }

        /// <summary>
        /// Gets or sets the number of devices that has application errors when deploying software. 
        /// </summary>
        [DataMember]
        public int NumberOfDevicesWithApplicationErrors { get; set; }

        /// <summary>
        /// Gets or sets the total number of discovered <see cref="Velvenor.ZenveVik.Management.Common.User"/>. 
        /// </summary>
        [DataMember]
        public int TotalUserCount { get; set; }

        /// <summary>
        /// Gets or sets number of users that ECM is currently managing. 
        /// </summary>
        [DataMember]
        public int NumberOfManagedUsers { get; set; }
    }
}
