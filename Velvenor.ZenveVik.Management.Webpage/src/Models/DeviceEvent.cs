/*
 * Carries a device type's event between the server object and the web form, translating its
 * trigger enum through EnumConverter in each direction.
 */
using System.ComponentModel.DataAnnotations;
using Velvenor.ZenveVik.Management.Lang;
using Velvenor.ZenveVik.Management.Lang.Resources;

namespace Velvenor.ZenveVik.Management.Webpage.Models
{
    /// <summary>
    /// A command a device type runs when its devices reach the trigger point.
    /// </summary>
    public class DeviceEvent
    {
        public DeviceEvent()
        {
        }

        public int ID { get; set; }

        public int DeviceTypeID { get; set; }

        /// <summary>
        /// ExecutionTime maps to the server's Trigger property. It is translated by member name or,
        /// failing that, by number.
        /// </summary>
        [Required(ErrorMessageResourceName = "REQUIRED", ErrorMessageResourceType = typeof(ValidationStrings))]
        [LocalizedDisplayName("DEVICE_EVENT_EXECUTION_TIME", NameResourceType = typeof(NameStrings))]
        public DeviceEventTime ExecutionTime { get; set; }

        [Required(ErrorMessageResourceName = "REQUIRED", ErrorMessageResourceType = typeof(ValidationStrings))]
        [LocalizedDisplayName("DEVICE_EVENT_COMMAND", NameResourceType = typeof(NameStrings))]
        [System.Web.Mvc.AllowHtml]
        public string Command { get; set; }

        /// <summary>
        /// deviceEvent is read without a null check. ID and DeviceTypeID are copied so that
        /// ToServiceObject can send the same identifiers back.
        /// </summary>
        public static DeviceEvent ConvertFromServiceObject(Common.DeviceTypes.DeviceEvent deviceEvent)
        {
            return new DeviceEvent
            {
                ID = deviceEvent.ID,
                DeviceTypeID = deviceEvent.DeviceTypeID,
                ExecutionTime = EnumConverter.ConvertToWebpageEnum(deviceEvent.Trigger),
                Command = deviceEvent.Command
            };
        }

        public Common.DeviceTypes.DeviceEvent ToServiceObject()
        {
            return new Common.DeviceTypes.DeviceEvent
            {
                ID = this.ID,
                DeviceTypeID = this.DeviceTypeID,
                Trigger = EnumConverter.ConvertToServiceEnum(this.ExecutionTime),
                Command = this.Command
            };
        }
    }
}
