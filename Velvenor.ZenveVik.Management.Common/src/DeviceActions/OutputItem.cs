using System.Runtime.Serialization;

namespace Velvenor.ZenveVik.Management.Common.DeviceActions
{
    /// <summary>
    /// One piece of output written by a device action.
    /// </summary>
    [DataContract]
    public class OutputItem
    {
        [DataMember]
        public int ID { get; set; }

        [DataMember]
        public OutputType Type { get; set; }

        [DataMember]
        public string Data { get; set; }
    }
}
