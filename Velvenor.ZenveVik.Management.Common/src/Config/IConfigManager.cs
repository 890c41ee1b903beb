/*
 * Gives access to configuration settings, here only the Windows Update configuration.
 */
namespace Velvenor.ZenveVik.Management.Common.Config
{
	public interface IConfigManager
	{
		WindowsUpdateConfiguration GetWindowsUpdateConfiguration();
	}
}
