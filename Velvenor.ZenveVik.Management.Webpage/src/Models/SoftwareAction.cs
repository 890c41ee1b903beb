/*
 * Names whether software is installed or uninstalled; Uninstall is 2, not 1, so no member has the
 * value 1.
 */
using System.Web;

using Velvenor.ZenveVik.Management.Lang;
using Velvenor.ZenveVik.Management.Lang.Resources;

namespace Velvenor.ZenveVik.Management.Webpage.Models
{
    public enum SoftwareAction
    {
        [LocalizedDescription("SOFTWAREACTION_INSTALL", NameResourceType = typeof(EnumStrings))]
        Install     = 0,
        [LocalizedDescription("SOFTWAREACTION_UNINSTALL", NameResourceType = typeof(EnumStrings))]
        Uninstall   = 2
    }
}
