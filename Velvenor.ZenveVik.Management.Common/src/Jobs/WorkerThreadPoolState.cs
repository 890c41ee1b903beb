using System.Runtime.Serialization;

namespace Velvenor.ZenveVik.Management.Common.Jobs
{
    /// <summary>
    /// State of the server's worker thread pool; the values match the web console's WorkerThreadPoolState (Running is its Started, Stopping its RequestStop).
    /// </summary>
    [DataContract]
    public enum WorkerThreadPoolState
    {
        [EnumMember]
        Stopped = 0,
        [EnumMember]
        Running = 2,
        [EnumMember]
        Stopping = 3
    }
}
