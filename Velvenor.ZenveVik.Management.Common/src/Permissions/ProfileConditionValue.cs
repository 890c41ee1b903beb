using System.Runtime.Serialization;

namespace Velvenor.ZenveVik.Management.Common.Permissions
{
    /// <summary>
    /// One condition of a device group that a profile names, flattened with its group.
    /// </summary>
    [DataContract]
    public class ProfileConditionValue
    {
        [DataMember]
        public int DeviceGroupID { get; set; }

        [DataMember]
        public string DeviceGroupName { get; set; }

        [DataMember]
        public int ConditionID { get; set; }

        [DataMember]
        public ConditionType Type { get; set; }

        /// <summary>
        /// The variable name of a variable condition, else null.
        /// </summary>
        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string Pattern { get; set; }
    }
}
