using System.Runtime.Serialization;

namespace Velvenor.ZenveVik.Management.Common.Permissions
{
    /// <summary>
    /// The limits that apply to a user, taken from the profiles the user has; int.MaxValue means
    /// no limit.
    /// </summary>
    [DataContract]
    public class ProfileSettings
    {
        [DataMember]
        public bool StagingDoubleAcknowledge { get; set; }

        [DataMember]
        public int StagingLimit { get; set; }

        [DataMember]
        public int StagingLimitWarning { get; set; }

        [DataMember]
        public int SWAssignmentDeviceLimit { get; set; }

        [DataMember]
        public int SWAssignmentDeviceLimitWarning { get; set; }

        [DataMember]
        public int SWAssignmentUserLimit { get; set; }

        [DataMember]
        public int SWAssignmentUserLimitWarning { get; set; }
    }
}
