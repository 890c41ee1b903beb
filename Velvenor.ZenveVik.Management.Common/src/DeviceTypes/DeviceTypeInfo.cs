/*
 * Carries a lightweight data-contract summary of a device type: its ID, name and collection ID
 * plus the IDs of linked profiles and device groups, without variables, actions or events.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Velvenor.ZenveVik.Management.Common.DeviceTypes
{
    [DataContract]
    public class DeviceTypeInfo
    {
        public DeviceTypeInfo()
        {
        }

        [DataMember]
        public Int32 ID { get; set; }

        [DataMember]
        public String Name { get; set; }

        [DataMember]
        public String CollectionID { get; set; }

        [DataMember]
        public IEnumerable<Int32> ProfileIDs { get; set; }

        [DataMember]
        public IEnumerable<Int32> DeviceGroupIDs { get; set; }
    }
}
