/*
 * Where a device action runs: Server is 1 and Client is 2, so the default 0 is not a member.
 */
namespace Velvenor.ZenveVik.Management.Webpage.Models
{
	public enum DeviceActionContext
	{
		Server = 1,
		Client = 2
	}
}
