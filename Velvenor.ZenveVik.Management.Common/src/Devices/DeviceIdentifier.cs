using System;
using System.Runtime.Serialization;

namespace Velvenor.ZenveVik.Management.Common.Devices
{
    /// <summary>
    /// What makes a copied device a new one: its name, MAC address and SMBIOS GUID.
    /// </summary>
    [DataContract]
    public class DeviceIdentifier
    {
        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string MacAddress { get; set; }

        [DataMember]
        public Guid? SMBiosGuid { get; set; }
    }
}
