using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Velvenor.ZenveVik.Management.Common.Permissions
{
    /// <summary>
    /// What the caller may do: the permissions with their profiles, and the caller's limits.
    /// </summary>
    [DataContract]
    public class AccessControlData
    {
        public AccessControlData(ICollection<PermissionProfileAssignment> permissionProfileAssignments, ProfileSettings profileSettings)
        {
            PermissionProfileAssignments = permissionProfileAssignments;
            ProfileSettings = profileSettings;
        }

        [DataMember]
        public ICollection<PermissionProfileAssignment> PermissionProfileAssignments { get; set; }

        [DataMember]
        public ProfileSettings ProfileSettings { get; set; }
    }
}
