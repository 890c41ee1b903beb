/*
 * Tracks an import action as pending, running or completed, each keyed into EnumStrings; Pending
 * is zero, so an unassigned field reads as Pending. There is no error member here;
 * ImportDeviceAction carries Failed.
 */
using System.Web;
using Velvenor.ZenveVik.Management.Lang;
using Velvenor.ZenveVik.Management.Lang.Resources;

namespace Velvenor.ZenveVik.Management.Webpage.Models
{
    public enum ImportDeviceActionState
    {
        [LocalizedDescription("IMPORTDEVICEACTIONSTATE_PENDING", NameResourceType = typeof(EnumStrings))]
        Pending       = 0,
        [LocalizedDescription("IMPORTDEVICEACTIONSTATE_RUNNING", NameResourceType = typeof(EnumStrings))]
        Running       = 1,
        [LocalizedDescription("IMPORTDEVICEACTIONSTATE_COMPLETED", NameResourceType = typeof(EnumStrings))]
        Completed     = 2,
    }
}
