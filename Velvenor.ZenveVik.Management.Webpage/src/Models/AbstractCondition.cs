/*
 * Converts permission conditions between service and web models. ConvertFromServiceObject reads
 * the service object's type tag and hands the object to one of three concrete web subclasses, each
 * of which converts itself back through ConvertToServiceObject. The base class holds the identity,
 * type and pattern fields that all conditions share, with their localized display names and
 * validation limits.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Velvenor.ZenveVik.Management.Lang;
using Velvenor.ZenveVik.Management.Lang.Resources;
using Newtonsoft.Json;

namespace Velvenor.ZenveVik.Management.Webpage.Models
{
	public abstract class AbstractCondition
	{
		public int ID { get; set; }

		/// <summary>
		/// Guid is not carried over from the service object. ConvertFromServiceObject assigns a new
		/// one on every call, so converting the same condition twice gives two different Guids.
		/// </summary>
		public Guid Guid { get; set; }

		[LocalizedDisplayName("TYPE", NameResourceType = typeof(NameStrings))]
		public ConditionType Type { get; protected set; }

		[Required(ErrorMessageResourceName = "REQUIRED", ErrorMessageResourceType = typeof(ValidationStrings))]
		[StringLength(2000, ErrorMessageResourceName = "MAX_LENGTH", ErrorMessageResourceType = typeof(ValidationStrings))]
		[LocalizedDisplayName("PATTERN", NameResourceType = typeof(NameStrings))]
		public string Pattern { get; set; }

		public static AbstractCondition ConvertFromServiceObject(Common.Permissions.AbstractCondition serviceDeviceGroup)
		{
			AbstractCondition webUiDeviceGroup;

			// The service object's Type tag picks the subclass converter. The object is cast with
			// as to the matching service subtype before it is handed on.
			switch (serviceDeviceGroup.Type)
			{
				case Common.Permissions.ConditionType.DeviceVariableCondition:
					webUiDeviceGroup = DeviceVariableCondition.ConvertFromServiceObject(serviceDeviceGroup as Common.Permissions.DeviceVariableCondition);
					break;
				case Common.Permissions.ConditionType.DeviceNameCondition:
					webUiDeviceGroup = DeviceNameCondition.ConvertFromServiceObject(serviceDeviceGroup as Common.Permissions.DeviceNameCondition);
					break;
				case Common.Permissions.ConditionType.DeviceTypeNameCondition:
					webUiDeviceGroup = DeviceTypeNameCondition.ConvertFromServiceObject(serviceDeviceGroup as Common.Permissions.DeviceTypeNameCondition);
					break;
				default:
					webUiDeviceGroup = null;
					break;
			}
			webUiDeviceGroup.Guid = Guid.NewGuid();
			return webUiDeviceGroup;
		}

		/// <summary>
		/// Each subclass rebuilds its own service counterpart, which completes the round trip
		/// started by ConvertFromServiceObject.
		/// </summary>
		public abstract Common.Permissions.AbstractCondition ConvertToServiceObject();

	}
}
