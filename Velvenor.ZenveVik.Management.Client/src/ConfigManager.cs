using Velvenor.ZenveVik.Management.Common.Config;
using Velvenor.ZenveVik.Management.Wcf;

namespace Velvenor.ZenveVik.Management.Client;

/// <summary>
/// The configuration management client.
/// </summary>
internal class ConfigManager : AbstractManager, IConfigManager
{
    /// <summary>
    /// The reference to the WCF service.
    /// </summary>
    private readonly IWcfConfigManager manager;

    /// <summary>
    /// Initializes a new instance of the <see cref="ConfigManager"/> class.
    /// </summary>
    /// <param name="manager">The WCF service.</param>
    public ConfigManager(IWcfConfigManager manager)
    {
        // The reference is kept unchanged and unchecked for every later call.
        this.manager = manager;
    }

    /// <summary>
    /// Gets the Windows Update configuration
    /// </summary>
    /// <returns>The Windows Update configuration object</returns>
    public WindowsUpdateConfiguration GetWindowsUpdateConfiguration()
    {
        // Wrapping the lambda in ExecuteFunction routes this remote read through the same shared
        // handling as the other manager calls, rather than calling the proxy directly.
        return this.ExecuteFunction(() => manager.GetWindowsUpdateConfiguration());
    }
}
