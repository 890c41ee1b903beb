/*
 * Serializable summary of a software collection group, carrying only its ID, name and description
 * and leaving out its conditions and connected profiles.
 */
using System.Runtime.Serialization;

namespace Velvenor.ZenveVik.Management.Common.Permissions
{
    /// <summary>
    /// A software collection group as listed.
    /// </summary>
    [DataContract]
    public class SoftwareCollectionGroupInfo
    {
        [DataMember]
        public int ID { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string Description { get; set; }
    }
}
