/*
 * Web-page model of a device type. It carries localized, validated form fields and lists of device
 * variables, actions and events. It converts to and from the Common.DeviceTypes.DeviceType service
 * object. ConvertFromServiceObject hands each service variable to the String, Bool or Enum
 * variable model converter, chosen by its exact runtime type, and converts every action and event.
 * ConvertToServiceObject walks the same lists the other way. In both directions a variable of any
 * other runtime type is left out. Null lists on the page model are accepted when converting to the
 * service object, but the service object's lists are iterated with no null check.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Web.Mvc;
using Kendo.Mvc.UI;
using Velvenor.ZenveVik.Management.Common.DeviceTypes;
using Velvenor.ZenveVik.Management.Lang.Resources;
namespace Velvenor.ZenveVik.Management.Webpage.Models
{
    using System.Collections.Generic;
    using Velvenor.ZenveVik.Management.Common.DeviceActions;
    using Velvenor.ZenveVik.Management.Lang;

    public class DeviceType
    {
        [LocalizedDisplayName("ID", NameResourceType = typeof(NameStrings))]
        public int ID { get; set; }
        [Required(ErrorMessageResourceName = "REQUIRED",ErrorMessageResourceType = typeof(ValidationStrings))]
        [StringLength(255,ErrorMessageResourceName = "MAX_LENGTH",ErrorMessageResourceType = typeof(ValidationStrings))]
        [LocalizedDisplayName("NAME", NameResourceType = typeof(NameStrings))]
        [AllowHtml]
        public string Name { get; set; }
	    /// <summary>
	    /// CollectionID must be exactly 8 characters. StringLength with a minimum and maximum of 8
	    /// rejects a 7- or 9-character value, and Required rejects a missing one.
	    /// </summary>
	    [Required(ErrorMessageResourceName = "REQUIRED", ErrorMessageResourceType = typeof(ValidationStrings))]
	    [StringLength(8,MinimumLength = 8,ErrorMessageResourceName = "EXACT_LENGTH",ErrorMessageResourceType = typeof(ValidationStrings))]
	    [LocalizedDisplayName("STAGING_COLLECTION_ID", NameResourceType = typeof(NameStrings))]
        public string CollectionID { get; set; }
        /// <summary>
        /// CollectionName has no validation attributes, and ConvertToServiceObject does not copy it
        /// to the service object.
        /// </summary>
        public string CollectionName { get; set; }
        [StringLength(2000, ErrorMessageResourceName = "MAX_LENGTH", ErrorMessageResourceType = typeof(ValidationStrings))]
        [LocalizedDisplayName("DEVICE_NAME_VALIDATION_PATTERN", NameResourceType = typeof(NameStrings))]
        [AllowHtml]
        public string DeviceNameValidationPattern { get; set; }
        public List<AbstractDeviceVariable> DeviceVariables { get; set; }
        public List<DeviceAction> DeviceActions { get; set; }
        public List<DeviceEvent> DeviceEvents { get; set; }
        /// <summary>
        /// Neither constructor nor either converter in this class fills DeviceGroupCompliance.
        /// </summary>
        public ICollection<TreeViewItemModel> DeviceGroupCompliance { get; set; }
        /// <summary>
        /// Leaves every list null. ConvertToServiceObject copes with that through its null checks.
        /// </summary>
        public DeviceType()
        { }
        public DeviceType(Int32 id, String name, String collectionID,
            String collectionName, String deviceNameValidationPattern, List<AbstractDeviceVariable> deviceVariables, List<DeviceAction> deviceActions, List<DeviceEvent> deviceEvents)
        {
            this.ID = id;
            this.Name = name;
            this.CollectionID = collectionID;
            this.CollectionName = collectionName;
            this.DeviceNameValidationPattern = deviceNameValidationPattern;
            this.DeviceVariables = deviceVariables;
            this.DeviceActions = deviceActions;
            this.DeviceEvents = deviceEvents;
        }

        /// <summary>
        /// Variables are matched with exact GetType equality, not with an is check. A subclass of
        /// one of the three service variable types therefore matches no branch and is skipped. A
        /// null deviceType, or a null DeviceVariables, DeviceActions or DeviceEvents list, throws
        /// NullReferenceException because each is dereferenced or iterated directly.
        /// </summary>
        public static DeviceType ConvertFromServiceObject(Common.DeviceTypes.DeviceType deviceType)
        {
            List<AbstractDeviceVariable> deviceVars = new List<AbstractDeviceVariable>();
            foreach (var deviceVariable in deviceType.DeviceVariables)
            {
                if (deviceVariable.GetType() == typeof(Common.DeviceTypes.StringDeviceVariable))
                {
                    deviceVars.Add(StringDeviceVariable.ConvertFromServiceObject((Common.DeviceTypes.StringDeviceVariable)deviceVariable));
                }
                else if (deviceVariable.GetType() == typeof(Common.DeviceTypes.BoolDeviceVariable))
                {
                    deviceVars.Add(BoolDeviceVariable.ConvertFromServiceObject((Common.DeviceTypes.BoolDeviceVariable)deviceVariable));
                }
                else if (deviceVariable.GetType() == typeof(Common.DeviceTypes.EnumDeviceVariable))
                {
                    deviceVars.Add(EnumDeviceVariable.ConvertFromServiceObject((Common.DeviceTypes.EnumDeviceVariable)deviceVariable));
                }
            }

            List<DeviceAction> deviceActions = new List<DeviceAction>();
            foreach (var deviceAction in deviceType.DeviceActions)
            {
                deviceActions.Add(DeviceAction.ConvertFromServiceObject(deviceAction));
            }

            List<DeviceEvent> deviceEvents = new List<DeviceEvent>();
            foreach (var deviceEvent in deviceType.DeviceEvents)
            {
                deviceEvents.Add(DeviceEvent.ConvertFromServiceObject(deviceEvent));
            }

            // The converted lists become the new model's lists through the full constructor.
            return new DeviceType(deviceType.ID, deviceType.Name, deviceType.CollectionID,
                deviceType.CollectionID, deviceType.DeviceNameValidationPattern, deviceVars, deviceActions, deviceEvents); 
        }

        /// <summary>
        /// Variables and actions are built in local lists and assigned at the end. Events are
        /// instead appended straight to returnObj.DeviceEvents, so that collection must already
        /// exist after the service object is constructed.
        /// </summary>
        public Common.DeviceTypes.DeviceType ConvertToServiceObject()
        {
            Common.DeviceTypes.DeviceType returnObj = new Common.DeviceTypes.DeviceType();

            returnObj.ID = this.ID;
            returnObj.Name = this.Name;
            returnObj.CollectionID = this.CollectionID;
            returnObj.DeviceNameValidationPattern = this.DeviceNameValidationPattern;
            List<Common.DeviceTypes.AbstractDeviceVariable> deviceVars = new List<Common.DeviceTypes.AbstractDeviceVariable>();
            // A null list here gives the service object an empty list, not null. For example, a
            // list holding one StringDeviceVariable and one EnumDeviceVariable yields two service
            // variables. A null list yields zero.
            if (this.DeviceVariables != null)
            {
                foreach (var deviceVariable in this.DeviceVariables)
                {
                    if (deviceVariable.GetType() == typeof(StringDeviceVariable))
                    {
                        deviceVars.Add(StringDeviceVariable.ConvertToServiceObject((StringDeviceVariable)deviceVariable));
                    }
                    else if (deviceVariable.GetType() == typeof(BoolDeviceVariable))
                    {
                        deviceVars.Add(BoolDeviceVariable.ConvertToServiceObject((BoolDeviceVariable)deviceVariable));
                    }
                    else if (deviceVariable.GetType() == typeof(EnumDeviceVariable))
                    {
                        deviceVars.Add(EnumDeviceVariable.ConvertToServiceObject((EnumDeviceVariable)deviceVariable));
                    }
                }
            }

            List<Common.DeviceActions.DeviceAction> deviceActions = new List<Common.DeviceActions.DeviceAction>();
            if (this.DeviceActions != null)
            {
                foreach (var deviceAction in this.DeviceActions)
                {
                    deviceActions.Add(deviceAction.ConvertToServiceObject());
                }
            }
            if (this.DeviceEvents != null)
            {
                foreach (var deviceEvent in this.DeviceEvents)
                {
                    // Events go through ToServiceObject. Actions and variables use
                    // ConvertToServiceObject instead.
                    returnObj.DeviceEvents.Add(deviceEvent.ToServiceObject());
                }
            }
            returnObj.DeviceVariables = deviceVars;
            returnObj.DeviceActions = deviceActions;
            return returnObj;
        }
    }
}
