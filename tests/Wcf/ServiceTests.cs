using System;
using System.Configuration;
using System.IO;
using SqlServerStandIn;
using Velvenor.ZenveVik.Management.Client;
using Velvenor.ZenveVik.Management.Common;
using Velvenor.ZenveVik.Management.Core;
using Velvenor.ZenveVik.Management.Service;
using Velvenor.ZenveVik.Management.Wcf;
using Velvenor.ZenveVik.Tests.Core;
using Velvenor.ZenveVik.Tests.DataAccess;
using Xunit;

namespace Velvenor.ZenveVik.Tests.Wcf
{
    /// <summary>
    /// The management server program (server, ServiceHost on the WcfDaemon, endpoint of App.config)
    /// called through the client's ZenveVikServerProxy. Shares the server settings with the Core tests.
    /// </summary>
    [Collection("Core")]
    public class ServiceTests
    {
        private sealed class Service : ZenveVikManagerService
        {
            public void Begin()
            {
                OnStart(null);
            }

            public void End()
            {
                OnStop();
            }
        }

        /// <summary>
        /// The client's calls, made in an application domain of their own as in the web console:
        /// Mono's ChannelFactory looks the contract up in the loaded assemblies in turn, and the
        /// types of Core and of this assembly don't all load on Mono (claims managers, WPF).
        /// </summary>
        public sealed class ProxyCalls : MarshalByRefObject
        {
            public string[] Run()
            {
                using (var proxy = new ZenveVikServerProxy())
                {
                    var license = proxy.LicenseManager.GetLicenseInfo();
                    var version = proxy.RuntimeManager.GetVersionInfo();
                    return new[]
                    {
                        license.EditionType + " " + license.IsValid,
                        version.Version + " " + version.InterfaceVersion,
                        Error(() => proxy.DeviceImportManager.GetImportDeviceHandle(Guid.NewGuid())),
                        Error(() => proxy.JobManager.ListJobs())
                    };
                }
            }

            private static string Error(Action call)
            {
                try
                {
                    call();
                    return null;
                }
                catch (EcmServerException exception)
                {
                    return exception.ErrorCode + ": " + exception.Message;
                }
            }
        }

        [Fact]
        public void ProxyReadsLicenceAndVersionAndGetsServerErrorsAsFaults()
        {
            var listener = new TdsListener(0, "13.0.5026");
            listener.Start();
            CoreServer.Configure(TestDatabase.Create(), listener.Port);
            Directory.CreateDirectory(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ConfigurationManager.AppSettings["ImportManagerWorkDir"]));

            var service = new Service();
            service.Begin();
            var clientDomain = AppDomain.CreateDomain("client", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                // The contract's assembly first, so the look-up finds it before it reaches this one.
                clientDomain.Load(typeof(IWcfDaemon).Assembly.FullName);
                var calls = ((ProxyCalls)clientDomain.CreateInstanceAndUnwrap(typeof(ProxyCalls).Assembly.FullName, typeof(ProxyCalls).FullName)).Run();

                // The trial licence and the server's version.
                Assert.Equal("Free True", calls[0]);
                Assert.Equal(typeof(ZenveVikServer).Assembly.GetName().Version + " 3", calls[1]);
                // A server error keeps its code and message on the way to the caller.
                Assert.Equal("GET_IMPORT_DEVICE_HANDLE_FAILED: Unknown handleID", calls[2]);
                // The job wrapper reads the caller's claims, which Mono's WCF lacks: the call
                // returns a fault with the server's message.
                Assert.StartsWith("COMMUNICATION_ERROR: ", calls[3]);
                Assert.Contains("ClaimsPrincipal", calls[3]);
            }
            finally
            {
                AppDomain.Unload(clientDomain);
                service.End();
                listener.Stop();
            }
        }
    }
}
