using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using log4net;
using Velvenor.ZenveVik.Management.Common.Jobs;
using Velvenor.ZenveVik.Management.Common.SysModule;
using Velvenor.ZenveVik.Management.Sccm;

namespace Velvenor.ZenveVik.Management.Core
{
    /// <summary>
    /// Runs the queued jobs on a fixed number of threads. Each thread waits on the queue, takes the
    /// next block of jobs and runs them in order; a job's follow-up command runs only after it
    /// succeeded. Every finished job is archived and raised through OnJobCompleted.
    /// </summary>
    internal class WorkerThreadPool : Module, IWorkerThreadPool
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private readonly IJobQueue jobQueue;
        private readonly ISccmProxy sccmProxy;
        private readonly int numThreads;
        private readonly TimeSpan timeoutDeviceCommand;
        private readonly List<Thread> threads;
        private volatile bool terminated;
        private volatile WorkerThreadPoolState state;

        public event JobStartedHandler OnJobStarted;

        public event JobCompletedHandler OnJobCompleted;

        public WorkerThreadPool(IJobQueue jobQueue, ISccmProxy sccmProxy, int numThreads, TimeSpan timeoutDeviceCommand)
        {
            if (jobQueue == null)
            {
                throw new ArgumentNullException("jobQueue");
            }
            if (sccmProxy == null)
            {
                throw new ArgumentNullException("sccmProxy");
            }
            if (numThreads <= 0)
            {
                throw new ArgumentException("numThreads must be greater than 0");
            }

            this.jobQueue = jobQueue;
            this.sccmProxy = sccmProxy;
            this.numThreads = numThreads;
            this.timeoutDeviceCommand = timeoutDeviceCommand;
            threads = new List<Thread>();
            terminated = false;
            state = WorkerThreadPoolState.Stopped;
        }

        public int NumThreads
        {
            get { return numThreads; }
        }

        public WorkerThreadPoolState State
        {
            get { return state; }
        }

        #region Module Implementation

        protected override void DoDispose()
        {
            Stop();
        }

        protected override void DoSetEnabled(bool enabled)
        {
            if (enabled)
            {
                Start();
            }
            else
            {
                Stop();
            }
        }

        #endregion

        private void Start()
        {
            if (threads.Count == 0)
            {
                Log.Debug("Start");

                terminated = false;
                for (var i = 0; i < numThreads; i++)
                {
                    var thread = new Thread(Execute)
                    {
                        Name = string.Format("WorkerThread{0}", i + 1),
                        Priority = ThreadPriority.Normal,
                        IsBackground = true
                    };
                    threads.Add(thread);
                    thread.Start();
                }
                state = WorkerThreadPoolState.Running;

                Log.Info("Started");
            }
        }

        private void Stop()
        {
            if (threads.Count > 0)
            {
                Log.Debug("Stop");

                state = WorkerThreadPoolState.Stopping;
                // Threads waiting on the queue are woken until they have seen the flag; a thread
                // may enter its wait just after a pulse. A job already running is finished first.
                terminated = true;
                foreach (var thread in threads)
                {
                    while (!thread.Join(100))
                    {
                        jobQueue.PulseAll();
                    }
                }
                threads.Clear();
                terminated = false;
                state = WorkerThreadPoolState.Stopped;

                Log.Info("Stopped");
            }
        }

        private void Execute()
        {
            var threadID = Thread.CurrentThread.Name;

            while (!terminated)
            {
                jobQueue.Wait();
                if (terminated)
                {
                    break;
                }

                var jobs = jobQueue.NextJobs(threadID);
                if (jobs == null)
                {
                    continue;
                }

                foreach (var job in jobs)
                {
                    ExecJob(job);
                }
            }
        }

        private void ExecJob(AbstractJob job)
        {
            Log.DebugFormat("ExecJob, ID='{0}', JobType='{1}'", job.ID, job.JobType);

            if (OnJobStarted != null)
            {
                OnJobStarted(job);
            }

            var jobResult = job.Exec(sccmProxy);

            if (jobResult.Success && !string.IsNullOrEmpty(job.CommandAfterSuccessJob))
            {
                try
                {
                    CommandProcess.Exec(job.CommandAfterSuccessJob, timeoutDeviceCommand);
                }
                catch (Exception ex)
                {
                    Log.Warn("Command after success job failed", ex);
                }
            }

            jobQueue.CompleteJob(jobResult, job);

            if (OnJobCompleted != null)
            {
                // Every handler is called even if an earlier one throws.
                foreach (JobCompletedHandler handler in OnJobCompleted.GetInvocationList())
                {
                    try
                    {
                        handler(jobResult, job);
                    }
                    catch (Exception ex)
                    {
                        Log.Error("JobCompleted handler failed", ex);
                    }
                }
            }

            Log.DebugFormat("ExecJob done, ID='{0}', Success='{1}'", job.ID, jobResult.Success);
        }
    }
}
