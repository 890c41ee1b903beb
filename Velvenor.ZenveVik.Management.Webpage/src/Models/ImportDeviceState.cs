/*
 * Marks an import device as new, available or existing, each keyed into EnumStrings; New is zero
 * and so is the default.
 */
using System.Web;
using Velvenor.ZenveVik.Management.Lang;
using Velvenor.ZenveVik.Management.Lang.Resources;

namespace Velvenor.ZenveVik.Management.Webpage.Models
{
    public enum ImportDeviceState
    {
        [LocalizedDescription("IMPORTDEVICESTATE_NEW", NameResourceType = typeof(EnumStrings))]
        New = 0,
        [LocalizedDescription("IMPORTDEVICESTATE_AVAILABLE", NameResourceType = typeof(EnumStrings))]
        Available = 1,
        [LocalizedDescription("IMPORTDEVICESTATE_EXISTING", NameResourceType = typeof(EnumStrings))]
        Existing = 2
    }
}
