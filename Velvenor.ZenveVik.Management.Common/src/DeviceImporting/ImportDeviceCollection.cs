using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Velvenor.ZenveVik.Management.Common.DeviceImporting
{
    /// <summary>
    /// An import file as read by the server; its ID names the file when the import is started.
    /// </summary>
    [DataContract]
    public class ImportDeviceCollection
    {
        [DataMember]
        public Guid ID { get; set; }

        [DataMember]
        public int DeviceTypeID { get; set; }

        [DataMember]
        public string DeviceTypeName { get; set; }

        [DataMember]
        public IEnumerable<ImportDeviceItem> ImportDeviceItems { get; set; }
    }
}
