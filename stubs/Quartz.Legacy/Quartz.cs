// Stand-in for Quartz.NET's 2.x API, only the members the product calls (LicenseMonitor, LicenseExpiredJob).
// Jobs are scheduled and run by the served Quartz 3 (extern alias Quartz3); a 2.x job runs inside a Quartz 3 job.
extern alias Quartz3;

namespace Quartz
{
    using System;
    using System.Collections.Generic;
    using Q3 = Quartz3::Quartz;

    /// <summary>
    /// A 2.x job: synchronous Execute.
    /// </summary>
    public interface IJob
    {
        void Execute(IJobExecutionContext context);
    }

    public interface IJobExecutionContext
    {
        IJobDetail JobDetail { get; }
    }

    public interface IJobDetail
    {
        JobKey Key { get; }

        Type JobType { get; }

        JobDataMap JobDataMap { get; }
    }

    public interface ITrigger
    {
    }

    public interface ISchedulerFactory
    {
        IScheduler GetScheduler();
    }

    public interface IScheduler
    {
        void Start();

        DateTimeOffset ScheduleJob(IJobDetail jobDetail, ITrigger trigger);

        bool DeleteJob(JobKey jobKey);

        void Shutdown();
    }

    public class JobKey
    {
        public JobKey(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        internal Q3.JobKey ToQuartz3()
        {
            return new Q3.JobKey(Name);
        }
    }

    /// <summary>
    /// Data handed to a job; values are kept as they are (not serialized).
    /// </summary>
    public class JobDataMap : Dictionary<string, object>
    {
        public void Add(KeyValuePair<string, object> item)
        {
            this[item.Key] = item.Value;
        }

        public object Get(string key)
        {
            object value;
            return TryGetValue(key, out value) ? value : null;
        }
    }

    /// <summary>
    /// Runs a 2.x job from inside Quartz 3: the 2.x job detail travels in the Quartz 3 job data.
    /// </summary>
    internal class Quartz3JobAdapter : Q3.IJob
    {
        internal const string DetailKey = "Quartz.Legacy.JobDetail";

        public System.Threading.Tasks.Task Execute(Q3.IJobExecutionContext context)
        {
            var jobDetail = (IJobDetail)context.MergedJobDataMap[DetailKey];
            var job = (IJob)Activator.CreateInstance(jobDetail.JobType);
            job.Execute(new JobExecutionContext(jobDetail));
            return System.Threading.Tasks.Task.FromResult(0);
        }

        private class JobExecutionContext : IJobExecutionContext
        {
            public JobExecutionContext(IJobDetail jobDetail)
            {
                JobDetail = jobDetail;
            }

            public IJobDetail JobDetail { get; private set; }
        }
    }
}

namespace Quartz.Impl
{
    using System;
    using Q3 = Quartz3::Quartz;

    public class JobDetailImpl : IJobDetail
    {
        public JobDetailImpl(string name, Type jobType)
        {
            Key = new JobKey(name);
            JobType = jobType;
            JobDataMap = new JobDataMap();
        }

        public JobKey Key { get; private set; }

        public Type JobType { get; private set; }

        public JobDataMap JobDataMap { get; private set; }
    }

    public class StdSchedulerFactory : ISchedulerFactory
    {
        public IScheduler GetScheduler()
        {
            return new Scheduler(new Q3.Impl.StdSchedulerFactory().GetScheduler().GetAwaiter().GetResult());
        }

        /// <summary>
        /// 2.x calls handed on synchronously to a Quartz 3 scheduler.
        /// </summary>
        private class Scheduler : IScheduler
        {
            private readonly Q3.IScheduler scheduler;

            public Scheduler(Q3.IScheduler scheduler)
            {
                this.scheduler = scheduler;
            }

            public void Start()
            {
                scheduler.Start().GetAwaiter().GetResult();
            }

            public DateTimeOffset ScheduleJob(IJobDetail jobDetail, ITrigger trigger)
            {
                var jobData = new Q3.JobDataMap();
                jobData.Put(Quartz3JobAdapter.DetailKey, jobDetail);
                var job = Q3.JobBuilder.Create<Quartz3JobAdapter>()
                    .WithIdentity(jobDetail.Key.ToQuartz3())
                    .UsingJobData(jobData)
                    .Build();
                return scheduler.ScheduleJob(job, ((Triggers.SimpleTriggerImpl)trigger).Build()).GetAwaiter().GetResult();
            }

            public bool DeleteJob(JobKey jobKey)
            {
                return scheduler.DeleteJob(jobKey.ToQuartz3()).GetAwaiter().GetResult();
            }

            public void Shutdown()
            {
                scheduler.Shutdown().GetAwaiter().GetResult();
            }
        }
    }
}

namespace Quartz.Impl.Triggers
{
    using System;
    using Q3 = Quartz3::Quartz;

    /// <summary>
    /// A trigger that fires once at its start time.
    /// </summary>
    public class SimpleTriggerImpl : ITrigger
    {
        public SimpleTriggerImpl(string name, string group, DateTimeOffset startTimeUtc)
        {
            Name = name;
            Group = group;
            StartTimeUtc = startTimeUtc;
        }

        public string Name { get; private set; }

        public string Group { get; private set; }

        public DateTimeOffset StartTimeUtc { get; private set; }

        /// <summary>
        /// The Quartz 3 trigger that does the firing.
        /// </summary>
        internal Q3.ITrigger Build()
        {
            var builder = Q3.TriggerBuilder.Create();
            builder = Group == null ? builder.WithIdentity(Name) : builder.WithIdentity(Name, Group);
            return builder.StartAt(StartTimeUtc).Build();
        }
    }
}
