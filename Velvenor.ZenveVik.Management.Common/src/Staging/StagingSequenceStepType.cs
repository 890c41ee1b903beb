/*
 * Classifies entries in a staging sequence. Values 1 to 7 mark step conditions such as disabled or
 * false-condition groups and actions and ignored errors, 8 to 12 mark positions in the run such as
 * first, last and reboot steps, and 13 to 23 name the kind of action performed.
 */
using System.Runtime.Serialization;

namespace Velvenor.ZenveVik.Management.Common.Staging
{
    [DataContract]
    public enum StagingSequenceStepType
    {
        [EnumMember]
        Step = 1,
        [EnumMember]
        DisabledGroup = 2,
        [EnumMember]
        DisabledAction = 3,
        [EnumMember]
        GroupConditionFalse = 4,
        [EnumMember]
        ActionConditionFalse = 5,
        [EnumMember]
        IgnoredGroupError = 6,
        [EnumMember]
        IgnoredActionError = 7,

        [EnumMember]
        FirstStep = 8,
        [EnumMember]
        LastStepSuccess = 9,
        [EnumMember]
        LastStepError = 10,
        [EnumMember]
        RebootStep = 11,
        [EnumMember]
        FirstStepAfterReboot = 12,
        /// <summary>
        /// None holds 0, so it is the default value even though it is declared in the middle of the
        /// list.
        /// </summary>
        [EnumMember]
        None = 0,
        [EnumMember]
        Application = 13,
        [EnumMember]
        Dism = 14,
        [EnumMember]
        Reboot = 15,
        [EnumMember]
        PackageContent = 16,
        [EnumMember]
        PackageInstall = 17,
        [EnumMember]
        RunCommand = 18,
        [EnumMember]
        Restart = 19,
        [EnumMember]
        TaskSequenceStep = 20,
        [EnumMember]
        SoftwareInstall = 21,
        [EnumMember]
        PolicyInstall = 22,
        [EnumMember]
        TaskSequenceEnd = 23
    }
}
