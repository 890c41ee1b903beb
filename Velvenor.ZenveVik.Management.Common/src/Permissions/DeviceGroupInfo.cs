/*
 * Lists a device group by ID, name and description only, leaving out DeviceGroup's conditions and
 * connected profiles.
 */
using System.Runtime.Serialization;

namespace Velvenor.ZenveVik.Management.Common.Permissions
{
    /// <summary>
    /// A device group as listed.
    /// </summary>
    [DataContract]
    public class DeviceGroupInfo
    {
        [DataMember]
        public int ID { get; set; }

        [DataMember]
        public string Name { get; set; }

        /// <summary>
        /// No length limit is declared here, unlike on DeviceGroup.Description.
        /// </summary>
        [DataMember]
        public string Description { get; set; }
    }
}
