/*
 * Tells whether a member is a user or a device; values start at 1, so zero matches no member.
 */
using System.Web;
using Velvenor.ZenveVik.Management.Lang;
using Velvenor.ZenveVik.Management.Lang.Resources;

namespace Velvenor.ZenveVik.Management.Webpage.Models
{
    public enum MemberType
    {
        [LocalizedDescription("MEMBER_TYPE_USER", NameResourceType = typeof(EnumStrings))]
        User = 1,
        [LocalizedDescription("MEMBER_TYPE_DEVICE", NameResourceType = typeof(EnumStrings))]
        Device = 2
    }
}
