using System.Runtime.Serialization;

namespace Velvenor.ZenveVik.Management.Common.Jobs
{
    /// <summary>
    /// State of a job, stored by its number. The job queue treats 1, 2 and 4 as busy, 0 as pending; completed jobs are archived.
    /// </summary>
    [DataContract]
    public enum JobState
    {
        [EnumMember]
        Pending = 0,
        [EnumMember]
        InProgress = 1,
        [EnumMember]
        Completed = 3
    }
}
