/*
 * Wraps a server in a new WCF daemon, exposing only the IWcfDaemon interface.
 */
using Velvenor.ZenveVik.Management.Common;

namespace Velvenor.ZenveVik.Management.Wcf
{
    public class WcfDaemonFactory
    {
        public static IWcfDaemon CreateWcfDaemon(IZenveVikServer zenveVikServer)
        {
            // Each call builds a separate daemon; none is cached or reused.
            return new WcfDaemon(zenveVikServer);
        }
    }
}
