using System.Runtime.Serialization;

namespace Velvenor.ZenveVik.Management.Common.Devices
{
    /// <summary>
    /// A device variable value as listed with a DeviceInfo, with the variable's names and grid
    /// settings.
    /// </summary>
    [DataContract]
    public class DeviceVariableAssignmentInfo
    {
        [DataMember]
        public int DeviceVariableAssignmentID { get; set; }

        [DataMember]
        public int DeviceVariableID { get; set; }

        [DataMember]
        public string VariableName { get; set; }

        [DataMember]
        public string VariableDisplayName { get; set; }

        [DataMember]
        public string Value { get; set; }

        [DataMember]
        public int? SortOrder { get; set; }

        [DataMember]
        public bool ShowInGrid { get; set; }
    }
}
