/*
 * Builds a read-only page model of a job from the service-side job object, and flattens the job's
 * allocated resource into an ID and a name. Every property except ID has a private setter, so
 * ConvertFromServiceObject is the only place shown that fills them. Display names come from
 * NameStrings resource keys through LocalizedDisplayName. Data, GroupID and ResourceID carry no
 * such attribute.
 */
using Velvenor.ZenveVik.Management.Common.Jobs;
using Velvenor.ZenveVik.Management.Lang;
using Velvenor.ZenveVik.Management.Lang.Resources;
using System;

namespace Velvenor.ZenveVik.Management.Webpage.Models
{
    public class Job
    {
        [LocalizedDisplayName("ID", NameResourceType = typeof(NameStrings))]
        public int ID { get; set; }

        [LocalizedDisplayName("USER_NAME", NameResourceType = typeof(NameStrings))]
        public string UserName { get; private set; }

        [LocalizedDisplayName("TYPE", NameResourceType = typeof(NameStrings))]
        public JobType Type { get; private set; }

        [LocalizedDisplayName("STATE", NameResourceType = typeof(NameStrings))]
        public JobState State { get; private set; }

        [LocalizedDisplayName("MESSAGE", NameResourceType = typeof(NameStrings))]
        public string Message { get; private set; }

        public string Data { get; private set; }

        public Guid GroupID { get; private set; }

        [LocalizedDisplayName("CREATION_TIME", NameResourceType = typeof(NameStrings))]
        public DateTime CreationTime { get; private set; }

        public int ResourceID { get; private set; }

        [LocalizedDisplayName("RESOURCE_NAME", NameResourceType = typeof(NameStrings))]
        public string ResourceName { get; private set; }
        

        /// <summary>
        /// Copies fields one to one, except that the service TransactionID becomes GroupID.
        /// serviceObj and its AllocatedResource must not be null, because both are dereferenced
        /// without a check.
        /// </summary>
        public static Job ConvertFromServiceObject(Common.Jobs.Job serviceObj)
        {
            return new Job()
            {
                ID = serviceObj.ID,
                UserName = serviceObj.UserName,
                Type = serviceObj.Type,
                State = serviceObj.State,
                Message = serviceObj.Message,
                Data = serviceObj.Data,
                GroupID = serviceObj.TransactionID,
                CreationTime = serviceObj.CreationTime,
                ResourceID = serviceObj.AllocatedResource.ResourceID,
                ResourceName = serviceObj.AllocatedResource.ResourceName
            };
        }
    }
}
