using System;
using Velvenor.ZenveVik.Management.Common.Runtime;

namespace Velvenor.ZenveVik.Management.Webpage.Models
{
    /// <summary>
    /// Webpage model class for storing service version informations.
    /// </summary>
    public class ServiceVersionInfo
    {
        public ServiceVersionInfo()
        {
        }

        /// <summary>
        /// Version of the service.
        /// </summary>
        public Version Version { get; set; }

        /// <summary>
        /// Version of service-client interface.
        /// </summary>
        public int InterfaceVersion { get; set; }

        /// <summary>
        /// No null check: a null service object fails with NullReferenceException.
        /// </summary>
        public static ServiceVersionInfo ConvertFromServiceObject(VersionInfo serviceVersionInfo)
        {
            return new ServiceVersionInfo
            {
                Version = serviceVersionInfo.Version,
                InterfaceVersion = serviceVersionInfo.InterfaceVersion
            };
        }
    }
}
