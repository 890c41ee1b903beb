using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Velvenor.ZenveVik.Management.Common.Users;

namespace Velvenor.ZenveVik.Management.Common.Devices
{
    /// <summary>
    /// A device known to ConfigMgr but not yet managed, with what ConfigMgr holds about it.
    /// </summary>
    [DataContract]
    public class AvailableDevice
    {
        [DataMember]
        public int ResourceID { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public IEnumerable<string> MacAddresses { get; set; }

        [DataMember]
        public Guid? SMBiosGuid { get; set; }

        [DataMember]
        public IEnumerable<DeviceVariableItem> DeviceVariables { get; set; }

        [DataMember]
        public ICollection<UserInfo> PrimaryUsers { get; set; }
    }
}
