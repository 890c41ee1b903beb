using System.Runtime.Serialization;

namespace Velvenor.ZenveVik.Management.Common.Jobs
{
    /// <summary>
    /// Kind of a job, stored by its number; the job queue rebuilds each job from it. The job queue
    /// compares the numbers of DeleteDevice (10), StageDevice (50) and DeleteDeviceFromCollection (60)
    /// in its queries and hands a device's jobs out in the order of their numbers.
    /// </summary>
    [DataContract]
    public enum JobType
    {
        [EnumMember]
        DeleteDevice = 10,
        [EnumMember]
        AddDevice = 20,
        [EnumMember]
        ModifyMacGuidDevice = 25,
        [EnumMember]
        ReplaceDevice = 26,
        [EnumMember]
        UpdateDevice = 30,
        [EnumMember]
        ApplyConfigDevice = 40,
        [EnumMember]
        StageDevice = 50,
        [EnumMember]
        DeleteDeviceFromCollection = 60,
        [EnumMember]
        CollectionAssignment = 70,
        [EnumMember]
        CollectionUserAssignment = 80
    }
}
