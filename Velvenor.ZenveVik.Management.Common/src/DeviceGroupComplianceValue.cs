using System.Runtime.Serialization;

namespace Velvenor.ZenveVik.Management.Common
{
    /// <summary>
    /// Provides information about whether a device group is compliant.
    /// </summary>
    [DataContract]
    public class DeviceGroupComplianceValue
    {
        /// <summary>
        /// Parameterless constructor for serialization; all members stay at defaults, so Fulfilled
        /// is false until set.
        /// </summary>
        public DeviceGroupComplianceValue()
        {
        }

        /// <summary>
        /// Gets or sets the device group ID.
        /// </summary>
        [DataMember]
        public int DeviceGroupID { get; set; }

        /// <summary>
        /// Gets or sets the device group name.
        /// </summary>
        [DataMember]
        public string DeviceGroupName { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the compliance is fulfilled.
        /// </summary>
        [DataMember]
        public bool Fulfilled { get; set; }
    }
}
