namespace Velvenor.ZenveVik.Management.Webpage.Models
{
	/// <summary>
	/// A name/value pair for a device variable on an available device.
	/// </summary>
	public class AvailableDeviceVariable
	{
		public AvailableDeviceVariable()
		{

		}

		public string Name { get; set; }

		public string Value { get; set; }

		/// <summary>
		/// Convert a Service Object to an WebUI Object
		/// </summary>
		/// <param name="serviceAvailableDeviceVariable">The Server Object</param>
		/// <returns>Returns the converted object as AvailableDeviceVariable</returns>
		public static AvailableDeviceVariable ConvertFromServiceObject(Common.Devices.DeviceVariableItem serviceAvailableDeviceVariable)
		{
			return new AvailableDeviceVariable
			{
				Name = serviceAvailableDeviceVariable.Name,
				Value = serviceAvailableDeviceVariable.Value
			};
		}
	}
}
