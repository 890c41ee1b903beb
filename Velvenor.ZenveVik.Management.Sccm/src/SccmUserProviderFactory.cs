namespace Velvenor.ZenveVik.Management.Sccm
{
    /// <summary>
    /// Creates the user provider. SimpleUserProvider reads every user from the site database on
    /// each call, so it needs neither the product database nor the check interval (the caller's
    /// importer keeps the interval).
    /// </summary>
    public static class SccmUserProviderFactory
    {
        public static ISccmUserProvider Create(SccmProxyConfig sccmProxyConfig, string productDbConnectionString, int checkInterval)
        {
            return new SimpleUserProvider(sccmProxyConfig);
        }
    }
}
