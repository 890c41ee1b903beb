using System;
using System.Runtime.Serialization;

namespace Velvenor.ZenveVik.Management.Common.Runtime
{
    /// <summary>
    /// The server's version and the version of the interface it serves.
    /// </summary>
    [DataContract]
    public class VersionInfo
    {
        public VersionInfo(Version version, int interfaceVersion)
        {
            Version = version;
            InterfaceVersion = interfaceVersion;
        }

        [DataMember]
        public Version Version { get; set; }

        [DataMember]
        public int InterfaceVersion { get; set; }
    }
}
