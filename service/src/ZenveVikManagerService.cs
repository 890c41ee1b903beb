/*
 * Hosts the management server as a service. OnStart creates and starts the server, then opens a
 * WCF ServiceHost on a daemon that wraps it. OnStop closes the host before stopping the server, so
 * calls stop arriving before the server they use shuts down.
 */
using System.Reflection;
using System.ServiceModel;
using System.ServiceProcess;
using log4net;
using Velvenor.ZenveVik.Management.Core;
using Velvenor.ZenveVik.Management.Wcf;

namespace Velvenor.ZenveVik.Management.Service
{
    /// <summary>
    /// The management server as a service: starts the server and serves it over WCF with the
    /// endpoint the application configuration defines; stop closes both.
    /// </summary>
    public class ZenveVikManagerService : ServiceBase
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private IZenveVikServerInternal zenveVikServer;
        private ServiceHost serviceHost;

        public ZenveVikManagerService()
        {
            ServiceName = "zenveVikManagerService";
        }

        protected override void OnStart(string[] args)
        {
            Log.Info("Starting");

            zenveVikServer = ZenveVikServerFactory.CreateZenveVikServer();
            zenveVikServer.Start();

            // A ServiceHost given an instance serves that one object to every call, which WCF
            // allows only for a service class set to a single instance context.
            serviceHost = new ServiceHost(WcfDaemonFactory.CreateWcfDaemon(zenveVikServer));
            serviceHost.Open();

            Log.Info("Started");
        }

        protected override void OnStop()
        {
            Log.Info("Stopping");

            // This field is null if OnStart did not get this far, and clearing it makes a repeated
            // stop do nothing.
            if (serviceHost != null)
            {
                serviceHost.Close();
                serviceHost = null;
            }

            if (zenveVikServer != null)
            {
                zenveVikServer.Stop();
                zenveVikServer = null;
            }

            Log.Info("Stopped");
        }
    }
}
