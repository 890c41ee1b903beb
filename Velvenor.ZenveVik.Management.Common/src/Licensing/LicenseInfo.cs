using System;
using System.Runtime.Serialization;

namespace Velvenor.ZenveVik.Management.Common.Licensing
{
    /// <summary>
    /// The licence the server runs under, as read from its licence key or the free trial.
    /// </summary>
    [DataContract]
    public class LicenseInfo
    {
        [DataMember]
        public string Customer { get; set; }

        [DataMember]
        public EditionType EditionType { get; set; }

        [DataMember]
        public DateTime LicenseStart { get; set; }

        [DataMember]
        public DateTime LicenseEnd { get; set; }

        [DataMember]
        public int NumDevices { get; set; }

        [DataMember]
        public int NumDeviceTypes { get; set; }

        [DataMember]
        public bool IsValid { get; set; }
    }
}
