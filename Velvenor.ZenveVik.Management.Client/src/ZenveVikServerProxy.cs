namespace Velvenor.ZenveVik.Management.Client
{
    using System.Net;
    using System.ServiceModel;
    using System.ServiceModel.Channels;
    using System.ServiceModel.Security;
    using Velvenor.ZenveVik.Management.Common;
    using Velvenor.ZenveVik.Management.Common.DeviceActions;
    using Velvenor.ZenveVik.Management.Common.DeviceImporting;
    using Velvenor.ZenveVik.Management.Common.DeviceTypes;
    using Velvenor.ZenveVik.Management.Common.Devices;
    using Velvenor.ZenveVik.Management.Common.Jobs;
    using Velvenor.ZenveVik.Management.Common.Licensing;
    using Velvenor.ZenveVik.Management.Common.Permissions;
    using Velvenor.ZenveVik.Management.Common.Runtime;
    using Velvenor.ZenveVik.Management.Common.Software;
    using Velvenor.ZenveVik.Management.Common.Staging;
    using Velvenor.ZenveVik.Management.Common.Users;
    using Velvenor.ZenveVik.Management.Common.WindowsUpdates;
    using Velvenor.ZenveVik.Management.Wcf;

    /// <summary>
    /// ZenveVik Server proxy implementation.
    /// </summary>
    public class ZenveVikServerProxy : IZenveVikServer
    {
        /// <summary>
        /// Denotes whether the proxy instance has been disposed or not.
        /// </summary>
        private bool disposed;

        /// <summary>
        /// Instance of WCF channel factory.
        /// </summary>
        private ChannelFactory<IWcfDaemon> channelFactory;

        /// <summary>
        /// Instance of the WCF service channel.
        /// </summary>
        private IWcfDaemon channel;

        /// <summary>
        /// Initializes a new instance of the <see cref="ZenveVikServerProxy"/> class.
        /// </summary>
        public ZenveVikServerProxy()
        {
            this.disposed = false;
            // "*" takes the first client endpoint for IWcfDaemon from the application
            // configuration. Construction throws if the configuration has no such endpoint.
            this.channelFactory = new ChannelFactory<IWcfDaemon>("*");
            this.channel = this.channelFactory.CreateChannel();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ZenveVikServerProxy"/> class.
        /// </summary>
        /// <param name="credential">
        /// Optional credentials, such as username and password.
        /// </param>
        public ZenveVikServerProxy(NetworkCredential credential)
        {
            // The argument is checked before any WCF objects are created, so nothing is left to
            // dispose when it throws.
            if (credential == null)
            {
                throw new System.ArgumentNullException("credential");
            }

            this.channelFactory = new ChannelFactory<IWcfDaemon>("*");
            // The credential is set before CreateChannel because creating the first channel opens
            // the factory, and its credentials cannot be changed after that.
            this.channelFactory.Credentials.Windows.ClientCredential = credential;
            this.channel = this.channelFactory.CreateChannel();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ZenveVikServerProxy"/> class.
        /// </summary>
        /// <param name="serverName">
        /// The name of the server.
        /// </param>
        /// <param name="serverPort">
        /// The port on which the server listens (HTTP service). The default port is 80.
        /// </param>
        public ZenveVikServerProxy(string serverName, int serverPort = 80)
        {
            // A server name that does not form a valid host makes the Uri constructor throw
            // UriFormatException here.
            EndpointAddress endpoint = this.CreateEndpointAddress(serverName, serverPort);
            BasicHttpBinding binding = CreateBasicHttpBinding();

            this.channelFactory = new ChannelFactory<IWcfDaemon>(binding, endpoint);
            this.channel = this.channelFactory.CreateChannel();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ZenveVikServerProxy"/> class.
        /// </summary>
        /// <param name="credential">
        /// Optional credentials, such as username and password.
        /// </param>
        /// <param name="serverName">
        /// The name of the server.
        /// </param>
        /// <param name="serverPort">
        /// The port on which the server listens (HTTP service). The default port is 80.
        /// </param>
        public ZenveVikServerProxy(NetworkCredential credential, string serverName, int serverPort = 80)
        {
            if (credential == null)
            {
                throw new System.ArgumentNullException("credential");
            }

            EndpointAddress endpoint = this.CreateEndpointAddress(serverName, serverPort);
            BasicHttpBinding binding = CreateBasicHttpBinding();

            this.channelFactory = new ChannelFactory<IWcfDaemon>(binding, endpoint);
            this.channelFactory.Credentials.Windows.ClientCredential = credential;
            this.channel = this.channelFactory.CreateChannel();
        }

        /// <inheritdoc />
        public ILicenseManager LicenseManager
        {
            // Each get returns a new manager, and all of them share this proxy's single channel.
            // They stop working once the proxy is disposed.
            get { return new LicenseManager(this.channel); }
        }

        /// <inheritdoc />
        public IRuntimeManager RuntimeManager
        {
            get { return new RuntimeManager(this.channel); }
        }

        /// <inheritdoc />
        public IJobManager JobManager
        {
            get { return new JobManager(this.channel); }
        }

        /// <inheritdoc />
        public IDeviceActionManager DeviceActionManager
        {
            get { return new DeviceActionManager(this.channel); }
        }

        /// <inheritdoc />
        public IPermissionManager PermissionManager
        {
            get { return new PermissionManager(this.channel); }
        }

        /// <inheritdoc />
        public IUserManager UserManager
        {
            get { return new UserManager(this.channel); }
        }

        /// <inheritdoc />
        public IDeviceImportManager DeviceImportManager
        {
            get { return new DeviceImportManager(this.channel); }
        }

        /// <inheritdoc />
        public IStagingManager StagingManager
        {
            get { return new StagingManager(this.channel); }
        }

        /// <inheritdoc />
        public IWindowsUpdateManager WindowsUpdateManager
        {
            get { return new WindowsUpdateManager(this.channel); }
        }

        /// <inheritdoc />
        public ISoftwareManager SoftwareManager
        {
            get { return new SoftwareManager(this.channel); }
        }

        /// <inheritdoc />
        public IDeviceManager DeviceManager
        {
            get { return new DeviceManager(this.channel); }
        }

        /// <inheritdoc />
        public IDeviceTypeManager DeviceTypeManager
        {
            get { return new DeviceTypeManager(this.channel); }
        }

        /// <inheritdoc />
        public void Dispose()
        {
            this.Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        /// <inheritdoc />
        public ServerState GetServerState()
        {
            // Routing the call through ExecuteFunction means callers only ever see
            // EcmServerException.
            System.Func<ServerState> function = () => this.channel.GetServerState();
            return this.ExecuteFunction<ServerState>(function);
        }

        /// <summary>
        /// Creates a WCF endpoint address.
        /// </summary>
        /// <param name="serverName">
        /// The name of the server.
        /// </param>
        /// <param name="serverPort">
        /// The port on which the server listens (HTTP service). The default port is 80.
        /// </param>
        /// <returns>
        /// A new <see cref="EndpointAddress"/> instance.
        /// </returns>
        private EndpointAddress CreateEndpointAddress(string serverName, int serverPort)
        {
            string connectionUrl = string.Format("http://{0}:{1}/zenveVikService", serverName, serverPort);
            string spn = string.Format("HTTP/{0}:{1}/zenveVikService", serverName, serverPort);

            return new EndpointAddress(new System.Uri(connectionUrl), EndpointIdentity.CreateSpnIdentity(spn));
        }

        /// <summary>
        /// Creates a WCF binding configuration.
        /// </summary>
        /// <returns>
        /// A new <see cref="BasicHttpBinding"/> instance.
        /// </returns>
        private static BasicHttpBinding CreateBasicHttpBinding()
        {
            return new BasicHttpBinding(BasicHttpSecurityMode.TransportCredentialOnly)
            {
                MaxBufferPoolSize = 2147483647,
                MaxBufferSize = int.MaxValue,
                MaxReceivedMessageSize = 2147483647,
                ReaderQuotas =
                {
                    MaxDepth = int.MaxValue,
                    MaxStringContentLength = int.MaxValue,
                    MaxArrayLength = int.MaxValue,
                    MaxBytesPerRead = int.MaxValue,
                    MaxNameTableCharCount = int.MaxValue
                },
                Security = { Transport = { ClientCredentialType = HttpClientCredentialType.Windows } }
            };
        }

        /// <summary>
        /// Disposes the ZenveVik server proxy.
        /// </summary>
        /// <param name="disposing">
        /// If true is specified here, managed objects will be disposed as well.
        /// </param>
        private void Dispose(bool disposing)
        {
            if (this.disposed)
            {
                return;
            }

            // Only the disposing path releases anything. When disposing is false, nothing is
            // touched and disposed stays false.
            if (disposing)
            {
                try
                {
                    // Abort is used rather than Close because it neither waits nor throws when the
                    // channel is already faulted. A channel from CreateChannel implements
                    // IClientChannel.
                    if (this.channel != null)
                    {
                        ((IClientChannel)this.channel).Abort();
                    }
                }
                catch
                {
                }

                // Failures are swallowed so that the fields are always cleared and the proxy is
                // always marked disposed.
                try
                {
                    if (this.channelFactory != null)
                    {
                        this.channelFactory.Close();
                    }
                }
                catch
                {
                }

                this.channel = null;
                this.channelFactory = null;

                // This is set last, so any later call to Dispose returns at the check above.
                this.disposed = true;
            }
        }

        /// <summary>
        /// Executes the specific function and handles any exceptions
        /// that occur by returning a related <see cref="EcmServerException"/>.
        /// </summary>
        /// <typeparam name="T">
        /// Type of return value.
        /// </typeparam>
        /// <param name="function">
        /// Function to execute.
        /// </param>
        /// <returns>
        /// The return value of specified function.
        /// </returns>
        /// <exception cref="EcmServerException">
        /// Thrown when an error occurs while processing the request.
        /// </exception>
        private T ExecuteFunction<T>(System.Func<T> function)
        {
            try
            {
                return function();
            }
            catch (FaultException<WcfFaultMessage> exception)
            {
                // The server's own error code and message are passed through unchanged.
                throw new EcmServerException(exception.Detail.ErrorCode, exception.Detail.Message);
            }
            catch (SecurityAccessDeniedException exception)
            {
                throw new EcmServerException("ACCESS_DENIED", exception);
            }
            catch (SecurityNegotiationException exception)
            {
                throw new EcmServerException("SECURITY_ERROR", exception);
            }
            catch (MessageSecurityException exception)
            {
                throw new EcmServerException("SECURITY_ERROR", exception);
            }
            catch (CommunicationException exception)
            {
                throw new EcmServerException("COMMUNICATION_ERROR", exception);
            }
            catch (System.Exception exception)
            {
                // TimeoutException does not derive from CommunicationException, so a timed-out
                // call ends up here as UNKNOWN_ERROR.
                throw new EcmServerException("UNKNOWN_ERROR", exception);
            }
        }
    }
}
