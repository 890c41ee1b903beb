using System.Runtime.Serialization;

namespace Velvenor.ZenveVik.Management.Common.DeviceTypes
{
    /// <summary>
    /// When the command of a device event runs. Stored as DeviceEvent.TriggerType; the numbers match the web console's DeviceEventTime.
    /// </summary>
    [DataContract]
    public enum DeviceEventTrigger
    {
        [EnumMember]
        WaitingForStageTrigger = 6,
        [EnumMember]
        WaitingForStagingAppliedTrigger = 7,
        [EnumMember]
        StageStartedTrigger = 8,
        [EnumMember]
        StagedTrigger = 9,
        [EnumMember]
        FailedTrigger = 10
    }
}
