/*
 * Returns a new ZenveVikServer on every call, typed as IZenveVikServerInternal. The factory keeps
 * no instance and takes no settings.
 */
namespace Velvenor.ZenveVik.Management.Core
{
    /// <summary>
    /// Factory class to create a ZenveVik Server Instance
    /// </summary>
    public class ZenveVikServerFactory
    {
        /// <summary>
        /// Creates a new ZenveVik server instance.
        /// </summary>
        public static IZenveVikServerInternal CreateZenveVikServer()
        {
            return new ZenveVikServer();
        }
    }
}
