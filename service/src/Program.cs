using System.ServiceProcess;
using log4net.Config;

namespace Velvenor.ZenveVik.Management.Service
{
    /// <summary>
    /// Entry point of the management server: configures log4net from the application
    /// configuration and runs zenveVikManagerService under the service control manager (Windows)
    /// or mono-service.
    /// </summary>
    internal static class Program
    {
        private static void Main()
        {
            XmlConfigurator.Configure();
            ServiceBase.Run(new ZenveVikManagerService());
        }
    }
}
