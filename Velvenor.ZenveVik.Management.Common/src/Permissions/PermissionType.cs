using System.Runtime.Serialization;

namespace Velvenor.ZenveVik.Management.Common.Permissions
{
    /// <summary>
    /// Whom a permission guards: the service's operations or the web console's pages. Stored by its
    /// number in Permission.Type.
    /// </summary>
    [DataContract]
    public enum PermissionType
    {
        [EnumMember]
        Service = 1,

        [EnumMember]
        WebClient = 2
    }
}
