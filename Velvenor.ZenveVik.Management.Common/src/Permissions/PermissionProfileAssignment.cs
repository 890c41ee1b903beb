using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Velvenor.ZenveVik.Management.Common.Permissions
{
    /// <summary>
    /// A permission and the profiles through which the caller holds it.
    /// </summary>
    [DataContract]
    public class PermissionProfileAssignment
    {
        [DataMember]
        public string PermissionName { get; set; }

        [DataMember]
        public ICollection<int> ProfileIDs { get; set; }

        [DataMember]
        public PermissionType Type { get; set; }
    }
}
