/*
 * Records what an import did with a device: none, added, updated, integrated or failed, each with
 * a key into EnumStrings.
 */
using System.Web;
using Velvenor.ZenveVik.Management.Lang;
using Velvenor.ZenveVik.Management.Lang.Resources;

namespace Velvenor.ZenveVik.Management.Webpage.Models
{
    public enum ImportDeviceAction
    {
        /// <summary>
        /// None is zero, so a field that is never assigned reads as None.
        /// </summary>
        [LocalizedDescription("IMPORTDEVICEACTION_NONE", NameResourceType = typeof(EnumStrings))]
        None        = 0,
        [LocalizedDescription("IMPORTDEVICEACTION_ADDED", NameResourceType = typeof(EnumStrings))]
        Added       = 1,
        [LocalizedDescription("IMPORTDEVICEACTION_UPDATED", NameResourceType = typeof(EnumStrings))]
        Updated     = 2,
        [LocalizedDescription("IMPORTDEVICEACTION_INTEGRATED", NameResourceType = typeof(EnumStrings))]
        Integrated  = 3,
        [LocalizedDescription("IMPORTDEVICEACTION_FAILED", NameResourceType = typeof(EnumStrings))]
        Failed      = 4
    }
}
