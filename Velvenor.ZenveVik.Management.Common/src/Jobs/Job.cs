/*
 * Carries a job's identity, owner, kind, payload, allocated resource and progress to clients; the
 * constructor fills every property, and each one stays settable for serialization.
 */
using System;
using System.Runtime.Serialization;

namespace Velvenor.ZenveVik.Management.Common.Jobs
{
    /// <summary>
    /// A queued or archived job as the job list shows it. Jobs are equal when their IDs are.
    /// </summary>
    [DataContract]
    public class Job
    {
        /// <summary>
        /// Copies each argument to the property of the same name without checks, so null strings or
        /// a null allocatedResource stay null.
        /// </summary>
        public Job(int id, string scopeID, Guid transactionID, string userName, DateTime creationTime, JobType type, string data,
            string commandAfterSuccessJob, ResourceInfo allocatedResource, JobState state, string message, string threadID)
        {
            ID = id;
            ScopeID = scopeID;
            TransactionID = transactionID;
            UserName = userName;
            CreationTime = creationTime;
            Type = type;
            Data = data;
            CommandAfterSuccessJob = commandAfterSuccessJob;
            AllocatedResource = allocatedResource;
            State = state;
            Message = message;
            ThreadID = threadID;
        }

        [DataMember]
        public int ID { get; set; }

        [DataMember]
        public string ScopeID { get; set; }

        /// <summary>
        /// Jobs created by one request share this ID.
        /// </summary>
        [DataMember]
        public Guid TransactionID { get; set; }

        [DataMember]
        public string UserName { get; set; }

        [DataMember]
        public DateTime CreationTime { get; set; }

        [DataMember]
        public JobType Type { get; set; }

        [DataMember]
        public string Data { get; set; }

        [DataMember]
        public string CommandAfterSuccessJob { get; set; }

        [DataMember]
        public ResourceInfo AllocatedResource { get; set; }

        [DataMember]
        public JobState State { get; set; }

        [DataMember]
        public string Message { get; set; }

        [DataMember]
        public string ThreadID { get; set; }

        /// <summary>
        /// Only ID counts: two Job objects with different states or messages are equal when their
        /// IDs match, so a set treats an updated copy as the same job.
        /// </summary>
        public override bool Equals(object obj)
        {
            var compareTo = obj as Job;

            // The as cast yields null for null or a non-Job argument, which makes those unequal.
            return compareTo != null && compareTo.ID == ID;
        }

        public override int GetHashCode()
        {
            // Hashes ID alone to stay consistent with Equals; since ID is settable, changing it
            // while the Job is in a hash set strands it there.
            return ID.GetHashCode();
        }
    }
}
