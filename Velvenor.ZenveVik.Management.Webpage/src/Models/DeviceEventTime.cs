/*
 * Names the points in a device's life at which an event is raised, such as add, update, delete,
 * replace, config apply and the stages of staging. Each member is paired by LocalizedDescription
 * with a key and the EnumStrings resource type. The values run from 0 to 10 without gaps, and
 * because each one is written out, reordering the members leaves their numbers unchanged.
 */
using System.Web;
using Velvenor.ZenveVik.Management.Lang;
using Velvenor.ZenveVik.Management.Lang.Resources;

namespace Velvenor.ZenveVik.Management.Webpage.Models
{
    public enum DeviceEventTime
    {
        [LocalizedDescription("DEVICEEVENTTIME_DEVICEADDED", NameResourceType = typeof(EnumStrings))]
        DeviceAdded                 = 0,
        [LocalizedDescription("DEVICEEVENTTIME_DEVICEUPDATED", NameResourceType = typeof(EnumStrings))]
        DeviceUpdated               = 1,        
        [LocalizedDescription("DEVICEEVENTTIME_DEVICEDELETED", NameResourceType = typeof(EnumStrings))]
        DeviceDeleted               = 2,
        [LocalizedDescription("DEVICEEVENTTIME_DEVICEMACGUIDUPDATED", NameResourceType = typeof(EnumStrings))]
        DeviceMacGuidUpdated        = 3,
        [LocalizedDescription("DEVICEEVENTTIME_DEVICECONFIGAPPLIED", NameResourceType = typeof(EnumStrings))]
        DeviceConfigApplied         = 4,
        [LocalizedDescription("DEVICEEVENTTIME_DEVICEREPLACED", NameResourceType = typeof(EnumStrings))]
        DeviceReplaced              = 5,
        [LocalizedDescription("DEVICEEVENTTIME_AFTERSTAGEDEVICEJOB", NameResourceType = typeof(EnumStrings))]
        AfterStageDeviceJob         = 6,
        [LocalizedDescription("DEVICEEVENTTIME_DEVICEREADYTOSTAGE", NameResourceType = typeof(EnumStrings))]
        DeviceReadyToStage          = 7,
        /// <summary>
        /// DeviceStagingStarted and StageDeviceFailed use the keys STAGINGSTARTED and STAGEFAILED,
        /// which do not follow their member names, so a search by member name will not find them.
        /// </summary>
        [LocalizedDescription("DEVICEEVENTTIME_STAGINGSTARTED", NameResourceType = typeof(EnumStrings))]
        DeviceStagingStarted        = 8,
        [LocalizedDescription("DEVICEEVENTTIME_DEVICESTAGED", NameResourceType = typeof(EnumStrings))]
        DeviceStaged                = 9,
        [LocalizedDescription("DEVICEEVENTTIME_STAGEFAILED", NameResourceType = typeof(EnumStrings))]
        StageDeviceFailed           = 10
    }
}
