/*
 * Form model for a device action. Its data annotations drive MVC validation and use localized
 * resource messages. The model is copied to and from ServiceModel.DeviceAction, and EnumConverter
 * maps the Context and Type enums in each direction. The timeout is stored once as a nullable
 * TimeSpan, and GuiTimeout exposes it as whole seconds for input fields.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Web;
using ServiceModel = Velvenor.ZenveVik.Management.Common.DeviceActions;
using Resources = Velvenor.ZenveVik.Management.Lang.Resources;

namespace Velvenor.ZenveVik.Management.Webpage.Models
{
    public class DeviceAction
    {
        /// <summary>
        /// Lets the MVC model binder create an empty instance and fill it from posted form values.
        /// </summary>
        public DeviceAction()
        { }

        public DeviceAction(int id, string name, string groupName, string command, DeviceActionContext context,
            DeviceActionType type, TimeSpan? timeout, int? deviceTypeID)
        {
            this.ID = id;
            this.Name = name;
            this.GroupName = groupName;
            this.Command = command;
            this.Context = context;
            this.Type = type;
            this.Timeout = timeout;
            this.DeviceTypeID = deviceTypeID;
        }

        [Lang.LocalizedDisplayName("ID", NameResourceType = typeof(Resources.NameStrings))]
        public int ID { get; set; }

        /// <summary>
        /// The constructors never set this. Only ConvertFromServiceObject assigns a new value, and
        /// ConvertToServiceObject does not send it.
        /// </summary>
        public Guid Guid { get; set; }

        /// <summary>
        /// Name is required and limited to 255 characters. AllowHtml lets the posted value contain
        /// markup without MVC request validation rejecting the whole request.
        /// </summary>
        [Required(ErrorMessageResourceName = "REQUIRED", ErrorMessageResourceType = typeof(Resources.ValidationStrings))]
        [StringLength(255, ErrorMessageResourceName = "MAX_LENGTH", ErrorMessageResourceType = typeof(Resources.ValidationStrings))]
        [Lang.LocalizedDisplayName("NAME", NameResourceType = typeof(Resources.NameStrings))]
        [System.Web.Mvc.AllowHtml]
        public string Name { get; set; }

        [StringLength(255, ErrorMessageResourceName = "MAX_LENGTH", ErrorMessageResourceType = typeof(Resources.ValidationStrings))]
        [Lang.LocalizedDisplayName("DEVICE_ACTION_GROUP_NAME", NameResourceType = typeof(Resources.NameStrings))]
        [System.Web.Mvc.AllowHtml]
        public string GroupName { get; set; }

        /// <summary>
        /// Command allows up to 4000 characters, far more than Name or GroupName.
        /// </summary>
        [Required(ErrorMessageResourceName = "REQUIRED", ErrorMessageResourceType = typeof(Resources.ValidationStrings))]
        [StringLength(4000, ErrorMessageResourceName = "MAX_LENGTH", ErrorMessageResourceType = typeof(Resources.ValidationStrings))]
        [Lang.LocalizedDisplayName("DEVICE_ACTION_COMMAND", NameResourceType = typeof(Resources.NameStrings))]
        [System.Web.Mvc.AllowHtml]
        public string Command { get; set; }

        [Required(ErrorMessageResourceName = "REQUIRED", ErrorMessageResourceType = typeof(Resources.ValidationStrings))]
        [Lang.LocalizedDisplayName("DEVICE_ACTION_CONTEXT", NameResourceType = typeof(Resources.NameStrings))]
        public DeviceActionContext Context { get; set; }


        [Required(ErrorMessageResourceName = "REQUIRED", ErrorMessageResourceType = typeof(Resources.ValidationStrings))]
        [Lang.LocalizedDisplayName("DEVICE_ACTION_TYPE", NameResourceType = typeof(Resources.NameStrings))]
        public DeviceActionType Type { get; set; }


        [Lang.LocalizedDisplayName("DEVICE_ACTION_TIMEOUT", NameResourceType = typeof(Resources.NameStrings))]
        public TimeSpan? Timeout { get; set; }

        /// <summary>
        /// A seconds-based view of Timeout that reads and writes the same stored value, and it
        /// shares Timeout's display label. Reading drops fractional seconds: a 90.7 s timeout reads
        /// as 90. Writing 90 stores 00:01:30. Writing null clears the timeout.
        /// </summary>
        [Lang.LocalizedDisplayName("DEVICE_ACTION_TIMEOUT", NameResourceType = typeof(Resources.NameStrings))]
        public int? GuiTimeout
        {
            get { return this.Timeout.HasValue ? (int)this.Timeout.Value.TotalSeconds : (int?)null; }
            set { this.Timeout = value.HasValue ? TimeSpan.FromSeconds(value.Value) : (TimeSpan?)null; }
        }

        [Lang.LocalizedDisplayName("DEVICE_TYPE", NameResourceType = typeof(Resources.NameStrings))]
        public int? DeviceTypeID { get; set; }

        /// <summary>
        /// Both enums are mapped to their web-page counterparts. Every other value is passed
        /// through the constructor unchanged, and a new Guid is given on each call.
        /// </summary>
        public static DeviceAction ConvertFromServiceObject(ServiceModel.DeviceAction action)
        {
            var convertedAction = new DeviceAction(action.ID, action.Name, action.GroupName, action.Command,
                EnumConverter.ConvertToWebpageEnum(action.Context),
                EnumConverter.ConvertToWebpageEnum(action.Type), action.Timeout, action.DeviceTypeID);

            convertedAction.Guid = Guid.NewGuid();
            return convertedAction;
        }

        /// <summary>
        /// Builds the service object from the current field values. Context and Type are mapped
        /// back with EnumConverter. Guid and GuiTimeout are not copied; GuiTimeout is already
        /// reflected in Timeout.
        /// </summary>
        public ServiceModel.DeviceAction ConvertToServiceObject()
        {
            var convertedAction = new ServiceModel.DeviceAction()
            {
                ID = this.ID,
                Name = this.Name,
                GroupName = this.GroupName,
                Command = this.Command,
                Context = EnumConverter.ConvertToServiceEnum(this.Context),
                Type = EnumConverter.ConvertToServiceEnum(this.Type),
                Timeout = this.Timeout,
                DeviceTypeID = this.DeviceTypeID
            };
            return convertedAction;
        }
    }
}
