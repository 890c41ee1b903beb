/*
 * Lists the synchronization states of a device: New, Synchronized and NotSynchronized, the Waiting
 * states for a pending add, update, delete, replace, MAC/GUID change or config apply, Failed,
 * Deleted and None, and Managed through Restoring. New is zero, so a DeviceState field that is
 * never assigned reads as New.
 */
using System.Web;
using Velvenor.ZenveVik.Management.Lang;
using Velvenor.ZenveVik.Management.Lang.Resources;

namespace Velvenor.ZenveVik.Management.Webpage.Models
{
    public enum DeviceState
    {
        [LocalizedDescription("DEVICESTATE_NEW", NameResourceType = typeof(EnumStrings))]
        New                     = 0,
        [LocalizedDescription("DEVICESTATE_WAITINGADD", NameResourceType = typeof(EnumStrings))]
        WaitingAdd              = 1,
        [LocalizedDescription("DEVICESTATE_SYNCHRONIZED", NameResourceType = typeof(EnumStrings))]
        Synchronized            = 2,
        [LocalizedDescription("DEVICESTATE_WAITINGUPDATE", NameResourceType = typeof(EnumStrings))]
        WaitingUpdate           = 3,
        [LocalizedDescription("DEVICESTATE_NOTSYNCHRONIZED", NameResourceType = typeof(EnumStrings))]
        NotSynchronized         = 4,
        [LocalizedDescription("DEVICESTATE_WAITINGDELETE", NameResourceType = typeof(EnumStrings))]
        WaitingDelete           = 5,
        [LocalizedDescription("DEVICESTATE_FAILED", NameResourceType = typeof(EnumStrings))]
        Failed                  = 6,
        [LocalizedDescription("DEVICESTATE_DELETED", NameResourceType = typeof(EnumStrings))]
        Deleted                 = 7,
        /// <summary>
        /// None is 8, not zero, so a default-initialized value is New and not None.
        /// </summary>
        [LocalizedDescription("DEVICESTATE_NONE", NameResourceType = typeof(EnumStrings))]
        None                    = 8,
        [LocalizedDescription("DEVICESTATE_WAITINGREPLACE", NameResourceType = typeof(EnumStrings))]
        WaitingReplace          = 9,
        [LocalizedDescription("DEVICESTATE_WAITINGMODIFYMACGUID", NameResourceType = typeof(EnumStrings))]
        WaitingModifyMacGuid    = 10,
        [LocalizedDescription("DEVICESTATE_WAITINGMODIFYMACGUID", NameResourceType = typeof(EnumStrings))]
        WaitingApplyConfig      = 11,
        /// <summary>
        /// Managed through Restoring (12 to 16) have no LocalizedDescription, so none of them has
        /// an EnumStrings key.
        /// </summary>
        Managed                 = 12,
        Unreachable             = 13,
        Removing                = 14,
        NewlyDiscovered         = 15,
        Restoring               = 16
    }
}
