namespace Velvenor.ZenveVik.Management.Sccm
{
    /// <summary>
    /// Creates the device provider, which caches the site's devices and refreshes them every
    /// checkInterval seconds once started. The provider reads the site only, not the product
    /// database.
    /// </summary>
    public static class SccmDeviceProviderFactory
    {
        public static IInternalSccmDeviceProvider Create(SccmProxyConfig sccmProxyConfig, string productDbConnectionString, int checkInterval)
        {
            return new SccmDeviceProvider(sccmProxyConfig, checkInterval);
        }
    }
}
