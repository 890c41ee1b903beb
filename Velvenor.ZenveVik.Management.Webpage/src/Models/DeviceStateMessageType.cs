/*
 * Names the message attached to a device's state. It is either no message; a missing device or
 * variable; unequal MAC addresses, SMBIOS GUIDs or variable values; or a failed add, update,
 * delete, replace, MAC/GUID or config-apply job. Each member carries a key into EnumStrings, and
 * every value is written out.
 */
using System.Web;
using Velvenor.ZenveVik.Management.Lang;
using Velvenor.ZenveVik.Management.Lang.Resources;

namespace Velvenor.ZenveVik.Management.Webpage.Models
{
    public enum DeviceStateMessageType
    {
        /// <summary>
        /// NoMessage is -1 and DeviceNotExisting is 0, so a default-initialized field holds
        /// DeviceNotExisting and not NoMessage.
        /// </summary>
        [LocalizedDescription("DEVICESTATEMESSAGETYPE_NOMESSAGE", NameResourceType = typeof(EnumStrings))]
        NoMessage = -1,
        [LocalizedDescription("DEVICESTATEMESSAGETYPE_DEVICENOTEXISTING", NameResourceType = typeof(EnumStrings))]
        DeviceNotExisting           = 0,
        /// <summary>
        /// No member has the value 1, so casting 1 to this type gives an unnamed value whose
        /// ToString is "1".
        /// </summary>
        [LocalizedDescription("DEVICESTATEMESSAGETYPE_MACADDRESSESNOTEQUAL", NameResourceType = typeof(EnumStrings))]
        MacAddressesNotEqual        = 2,
        [LocalizedDescription("DEVICESTATEMESSAGETYPE_SMBIOSGUIDSNOTEQUAL", NameResourceType = typeof(EnumStrings))]
        SMBiosGuidsNotEqual         = 3,
        [LocalizedDescription("DEVICESTATEMESSAGETYPE_VARIABLENOTEXISTING", NameResourceType = typeof(EnumStrings))]
        VariableNotExisting         = 4,
        [LocalizedDescription("DEVICESTATEMESSAGETYPE_VARIABLEVALUESNOTEQUAL", NameResourceType = typeof(EnumStrings))]
        VariableValuesNotEqual      = 5,
        [LocalizedDescription("DEVICESTATEMESSAGETYPE_DELETEDEVICEJOBFAILED", NameResourceType = typeof(EnumStrings))]
        DeleteDeviceJobFailed       = 6,
        [LocalizedDescription("DEVICESTATEMESSAGETYPE_UPDATEDEVICEJOBFAILED", NameResourceType = typeof(EnumStrings))]
        UpdateDeviceJobFailed       = 7,
        [LocalizedDescription("DEVICESTATEMESSAGETYPE_ADDDEVICEJOBFAILED", NameResourceType = typeof(EnumStrings))]
        AddDeviceJobFailed          = 8,
        [LocalizedDescription("DEVICESTATEMESSAGETYPE_REPLACEDEVICEJOBFAILED", NameResourceType = typeof(EnumStrings))]
        ReplaceDeviceJobFailed       = 9,
        [LocalizedDescription("DEVICESTATEMESSAGETYPE_MODIFYMACGUIDDVICEJOBFAILED", NameResourceType = typeof(EnumStrings))]
        ModifyMacGuidDeviceJobFailed     = 10,
        [LocalizedDescription("DEVICESTATEMESSAGETYPE_APPLYCONFIGDEVICEJOBFAILED", NameResourceType = typeof(EnumStrings))]
        ApplyConfigDeviceJobFailed = 11
    }
}
