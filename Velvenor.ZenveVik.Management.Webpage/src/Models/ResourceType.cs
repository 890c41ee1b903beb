/*
 * Names the kinds of resource: device, user or user group; Device is zero, so an unset field reads
 * as Device.
 */
using Velvenor.ZenveVik.Management.Lang;
using Velvenor.ZenveVik.Management.Lang.Resources;

namespace Velvenor.ZenveVik.Management.Webpage.Models
{
    public enum ResourceType
    {
        Device = 0,
        User = 1,
        UserGroup = 2
    }
}
