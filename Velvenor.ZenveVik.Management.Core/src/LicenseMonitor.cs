/*
 * Tracks whether the current license is valid and raises LicenseExpired once its end day has
 * passed. Start creates a Quartz scheduler. Only for a license that was valid at construction, it
 * also schedules a one-shot LicenseExpiredJob whose job data carries the private
 * LicenseExpiredJobCompleted delegate. When that job fires, OnLicenseExpiredJobCompleted clears
 * the validity flag and raises LicenseExpired. Stop deletes the job and shuts the scheduler down;
 * Start and Stop do nothing when already started or stopped, and Dispose is Stop.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Velvenor.ZenveVik.Management.Common.Licensing;
using Quartz;
using Quartz.Impl;
using Quartz.Impl.Triggers;

namespace Velvenor.ZenveVik.Management.Core
{
    internal class LicenseMonitor : ILicenseMonitor
    {
        public event EventHandler LicenseExpired;

        private event EventHandler LicenseExpiredJobCompleted;

        private readonly LicenseInfo licenseInfo;

        /// <summary>
        /// Volatile because the scheduler's thread clears it while other callers read it through
        /// LicenseInfo.
        /// </summary>
        private volatile bool licenseIsValid;

        private IScheduler scheduler;

        public LicenseMonitor(LicenseInfo licenseInfo)
        {
            if (licenseInfo == null)
            {
                throw new ArgumentNullException("licenseInfo");
            }
            this.licenseInfo = licenseInfo;
            licenseIsValid = licenseInfo.IsValid;
            scheduler = null;
        }

        public LicenseInfo LicenseInfo
        {
            get
            {
                // Returns a new copy on every read, so callers cannot alter the stored license,
                // and IsValid comes from the live flag rather than the key's original value.
                return new LicenseInfo
                {
                    Customer = licenseInfo.Customer,
                    EditionType = licenseInfo.EditionType,
                    LicenseStart = licenseInfo.LicenseStart,
                    LicenseEnd = licenseInfo.LicenseEnd,
                    NumDevices = licenseInfo.NumDevices,
                    NumDeviceTypes = licenseInfo.NumDeviceTypes,
                    IsValid = licenseIsValid
                };
            }
        }

        public void Start()
        {
            if (scheduler == null)
            {
                Log.Debug("Start");

                // Must subscribe before the job is built: the job data stores the delegate as it
                // is at that moment, and delegates are immutable, so a later subscription would
                // never reach the job.
                LicenseExpiredJobCompleted += OnLicenseExpiredJobCompleted;

                ISchedulerFactory factory = new StdSchedulerFactory();
                scheduler = factory.GetScheduler();
                scheduler.Start();

                // A license that is already invalid at construction gets no job, so LicenseExpired
                // is never raised for it.
                if (licenseIsValid)
                {
                    IJobDetail job = new JobDetailImpl("LicenseExpiredJob", typeof(LicenseExpiredJob));
                    job.JobDataMap.Add(new KeyValuePair<string, object>("EventHandler", LicenseExpiredJobCompleted));

                    // Fires in the last second of the end day: the time part of LicenseEnd is
                    // dropped, so an end day D gives D at 23:59:59.
                    DateTime targetDate = new DateTime(licenseInfo.LicenseEnd.Year, licenseInfo.LicenseEnd.Month, licenseInfo.LicenseEnd.Day).AddDays(1) - TimeSpan.FromSeconds(1);

                    ITrigger trigger = new SimpleTriggerImpl("TriggerLicenseEnd", null, targetDate);
                    scheduler.ScheduleJob(job, trigger);

                    Log.DebugFormat("LicenseExpiredJob successfully registered, StartTime='{0}'", targetDate.ToString("yyyy-MM-dd HH:mm:ss"));
                }

                Log.Debug("Started");
            }
        }

        public void Stop()
        {
            if (scheduler != null)
            {
                Log.Debug("Stop");

                JobKey jobKey = new JobKey("LicenseExpiredJob");
                // Removes the job by the same name it was scheduled under, in Quartz's default
                // group.
                scheduler.DeleteJob(jobKey);

                scheduler.Shutdown();
                scheduler = null;

                // Unsubscribing here lets the next Start subscribe again without the handler being
                // attached twice.
                LicenseExpiredJobCompleted -= OnLicenseExpiredJobCompleted;

                Log.Debug("Stopped");
            }
        }

        public void Dispose()
        {
            Stop();
        }

        public LicenseInfo GetLicenseInfo()
        {
            return LicenseInfo;
        }

        private void OnLicenseExpiredJobCompleted(object sender, EventArgs e)
        {
            Log.Debug("LicenseExpired job completed");

            licenseIsValid = false;

            if (LicenseExpired != null)
            {
                LicenseExpired(this, new EventArgs());
            }
        }

        private static readonly log4net.ILog Log = log4net.LogManager.GetLogger(
            MethodBase.GetCurrentMethod().DeclaringType);
    }
}
