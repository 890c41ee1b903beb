/*
 * Read-only web view of a device offered by the service. The constructor is private and every
 * setter is private, so it can only be built through ConvertFromServiceObject. Null collections on
 * the service object become empty lists, so views can enumerate them without null checks.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Velvenor.ZenveVik.Management.Lang;
using Velvenor.ZenveVik.Management.Lang.Resources;
using Velvenor.ZenveVik.Management.Common.Users;

namespace Velvenor.ZenveVik.Management.Webpage.Models
{
	public class AvailableDevice
	{
		private AvailableDevice()
		{

		}

		public static AvailableDevice ConvertFromServiceObject(Common.Devices.AvailableDevice availableDevice)
		{
			// NetworkControllers and DeviceVariables stay deferred Select queries over the service
			// collections and run again on each enumeration. PrimaryUsers is materialized once
			// with ToList.
			var device = new AvailableDevice
			{
				ID = availableDevice.ResourceID,
				Name = availableDevice.Name,
				SmBiosGuid = availableDevice.SMBiosGuid,

				NetworkControllers = availableDevice.MacAddresses == null
				? new List<NetworkController>()
				: availableDevice.MacAddresses.Select(x => new NetworkController(null, x)),

				DeviceVariables = availableDevice.DeviceVariables == null
				? new List<AvailableDeviceVariable>()
				: availableDevice.DeviceVariables.Select(x => AvailableDeviceVariable.ConvertFromServiceObject(x)),

				PrimaryUsers = availableDevice.PrimaryUsers == null
				? new List<UserInfo>()
				: availableDevice.PrimaryUsers.Select(x => UserInfo.ConvertFromServiceObject(x)).ToList()
			};
			
			return device;
		}

		/// <summary>
		/// Filled from the service device's ResourceID.
		/// </summary>
		public int ID { get; private set; }

		[LocalizedDisplayName("NAME", NameResourceType = typeof(NameStrings))]
		public string Name { get; private set; }

		public Guid? SmBiosGuid { get; private set; }

		public IEnumerable<NetworkController> NetworkControllers { get; private set; }
		
		public IEnumerable<AvailableDeviceVariable> DeviceVariables { get; private set; }

		public List<UserInfo> PrimaryUsers { get; private set; }
	}
}
