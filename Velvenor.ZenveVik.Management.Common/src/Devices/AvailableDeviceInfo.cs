using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Velvenor.ZenveVik.Management.Common.Devices
{
    /// <summary>
    /// A device known to ConfigMgr but not yet managed, as listed.
    /// </summary>
    [DataContract]
    public class AvailableDeviceInfo
    {
        [DataMember]
        public int ResourceID { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public IEnumerable<string> MacAddresses { get; set; }

        [DataMember]
        public Guid? SMBiosGuid { get; set; }
    }
}
