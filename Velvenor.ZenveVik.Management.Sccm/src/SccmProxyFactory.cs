namespace Velvenor.ZenveVik.Management.Sccm
{
    /// <summary>
    /// Creates the proxy to the site; SccmProxy itself is internal.
    /// </summary>
    public static class SccmProxyFactory
    {
        public static ISccmProxy Create(SccmProxyConfig sccmProxyConfig)
        {
            return new SccmProxy(sccmProxyConfig);
        }
    }
}
