using System.Runtime.Serialization;

namespace Velvenor.ZenveVik.Management.Common.Jobs
{
    /// <summary>
    /// State and size of the server's worker thread pool.
    /// </summary>
    [DataContract]
    public class WorkerThreadPoolInfo
    {
        [DataMember]
        public int NumberOfWorkingThreads { get; set; }

        [DataMember]
        public WorkerThreadPoolState WorkerThreadPoolState { get; set; }
    }
}
