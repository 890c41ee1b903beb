using System.Runtime.Serialization;

namespace Velvenor.ZenveVik.Management.Common.Jobs
{
    /// <summary>
    /// Kind of a job, stored by its number; the job queue rebuilds each job from it.
    /// </summary>
    [DataContract]
    public enum JobType
    {
        [EnumMember]
        DeleteDevice,
        [EnumMember]
        AddDevice,
        [EnumMember]
        ModifyMacGuidDevice,
        [EnumMember]
        ReplaceDevice,
        [EnumMember]
        UpdateDevice,
        [EnumMember]
        ApplyConfigDevice,
        [EnumMember]
        StageDevice,
        [EnumMember]
        DeleteDeviceFromCollection,
        [EnumMember]
        CollectionAssignment,
        [EnumMember]
        CollectionUserAssignment
    }
}
