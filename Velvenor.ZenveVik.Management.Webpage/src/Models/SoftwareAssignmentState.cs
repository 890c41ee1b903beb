/*
 * Holds a software assignment's state, pending or error, each keyed into EnumStrings; Pending is
 * zero and so is the default.
 */
using System.Web;

using Velvenor.ZenveVik.Management.Lang;
using Velvenor.ZenveVik.Management.Lang.Resources;

namespace Velvenor.ZenveVik.Management.Webpage.Models
{
    public enum SoftwareAssignmentState
    {
        [LocalizedDescription("SOFTWAREASSIGNMENTSTATE_PENDING", NameResourceType = typeof(EnumStrings))]
        Pending = 0,
        [LocalizedDescription("SOFTWAREASSIGNMENTSTATE_ERROR", NameResourceType = typeof(EnumStrings))]
        Error = 1
    }
}
