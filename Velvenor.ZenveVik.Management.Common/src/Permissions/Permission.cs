using System.Runtime.Serialization;

namespace Velvenor.ZenveVik.Management.Common.Permissions
{
    /// <summary>
    /// A single right that roles grant, named after what it allows.
    /// </summary>
    [DataContract]
    public class Permission
    {
        [DataMember]
        public int ID { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string Description { get; set; }

        [DataMember]
        public PermissionType Type { get; set; }
    }
}
