using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Velvenor.ZenveVik.Management.Common.Software;
using Velvenor.ZenveVik.Management.Common.Staging;
using Velvenor.ZenveVik.Management.Common.WindowsUpdates;

namespace Velvenor.ZenveVik.Management.Common.Devices
{
    /// <summary>
    /// A device as listed in the device grid: its identity, its variable values and its summary
    /// states.
    /// </summary>
    [DataContract]
    public class DeviceInfo
    {
        [DataMember]
        public int ID { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string MacAddress { get; set; }

        [DataMember]
        public Guid? SMBiosGuid { get; set; }

        [DataMember]
        public DateTime CreationTime { get; set; }

        [DataMember]
        public int DeviceTypeID { get; set; }

        [DataMember]
        public string DeviceTypeName { get; set; }

        [DataMember]
        public IEnumerable<DeviceVariableAssignmentInfo> DeviceVariableAssignments { get; set; }

        [DataMember]
        public DeviceState DeviceState { get; set; }

        [DataMember]
        public DeviceState DeviceLastState { get; set; }

        [DataMember]
        public StagingSummaryState StagingState { get; set; }

        [DataMember]
        public SoftwareSummaryState SoftwareState { get; set; }

        [DataMember]
        public WindowsUpdateSummaryState WindowsUpdateSummaryState { get; set; }

        /// <summary>
        /// IDs of the profiles that give the caller access to this device.
        /// </summary>
        [DataMember]
        public IEnumerable<int> ProfileIDs { get; set; }
    }
}
