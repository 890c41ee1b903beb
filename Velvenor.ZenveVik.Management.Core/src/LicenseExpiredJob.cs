/*
 * Quartz job that fetches the EventHandler stored under "EventHandler" in its job data and raises
 * it; a missing handler is ignored.
 */
using System;
using Quartz;

namespace Velvenor.ZenveVik.Management.Core
{
    public class LicenseExpiredJob : IJob
    {
        public void Execute(IJobExecutionContext context)
        {
            EventHandler handler = (EventHandler)context.JobDetail.JobDataMap.Get("EventHandler");
            if (handler != null)
            {
                handler(this, new EventArgs());
            }
        }
    }
}
