/*
 * Runs a background thread that periodically compares each device record from the device reader
 * with the SCCM device of the same name and writes the resulting compliance state changes to the
 * database. Enabling the module starts the thread, while disabling or disposing it stops the
 * thread. The terminated flag is the only state shared with the thread. Each cycle lists both
 * device sets, derives state transitions in CheckDeviceStates, and hands only those transitions to
 * the database manager. Between cycles the thread sleeps in half-second slices, so a stop request
 * is noticed without waiting out the whole interval.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using log4net;
using Velvenor.ZenveVik.Management.Common.Devices;
using Velvenor.ZenveVik.Management.Sccm;

namespace Velvenor.ZenveVik.Management.Core
{
    public class DeviceStateMonitor : Module
    {
        private static readonly ILog Log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        private readonly DeviceStateMonitorConfig deviceStateMonitorConfig;
        private readonly IDeviceInfoReader deviceInfoReader;
        private readonly IDBManager dbManager;
        private readonly ISccmDeviceProvider sccmDeviceProvider;

        /// <summary>
        /// Lets Start wait until the worker thread is running; it exists only while Start waits.
        /// </summary>
        private ManualResetEvent eventStarted;
        /// <summary>
        /// Set by Stop and checked by the worker before each cycle and after each half-second sleep
        /// slice.
        /// </summary>
        private bool terminated;
        /// <summary>
        /// Null while stopped; checking it makes repeated Start or Stop calls do nothing.
        /// </summary>
        private Thread thread;

        public DeviceStateMonitor(DeviceStateMonitorConfig deviceStateMonitorConfig, IDeviceInfoReader deviceInfoReader, IDBManager dbManager, ISccmDeviceProvider sccmDeviceProvider)
        {
            if (deviceStateMonitorConfig == null)
            {
                throw new ArgumentNullException("deviceStateMonitorConfig");
            }
            if (deviceInfoReader == null)
            {
                throw new ArgumentNullException("deviceInfoReader");
            }
            if (dbManager == null)
            {
                throw new ArgumentNullException("dbManager");
            }
            if (sccmDeviceProvider == null)
            {
                throw new ArgumentNullException("sccmDeviceProvider");
            }

            this.deviceStateMonitorConfig = deviceStateMonitorConfig;
            this.deviceInfoReader = deviceInfoReader;
            this.dbManager = dbManager;
            this.sccmDeviceProvider = sccmDeviceProvider;

            eventStarted = null;
            terminated = false;
            thread = null;
        }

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

        /// <summary>
        /// Returns only the devices whose stored state must change, each with its previous and new
        /// state; a device already in the state the comparison gives adds no entry.
        /// </summary>
        private static ICollection<DeviceStateInfo> CheckDeviceStates(ICollection<DeviceInfo> deviceInfos, IEnumerable<SccmDevice> sccmDevices)
        {
            Log.Debug("CheckDeviceStates");

            // Names are matched case-insensitively by upper-casing both sides; a device with
            // several SCCM entries of the same name yields several pairs, and a null Name throws.
            var dataSets = deviceInfos.Join(sccmDevices, deviceInfo => deviceInfo.Name.ToUpper(), sccmDevice => sccmDevice.Name.ToUpper(), (deviceInfo, sccmDevice) => new { DeviceInfo = deviceInfo, SccmDevice = sccmDevice }).ToList();

            // Both Parallel.ForEach loops add to this from several threads at once.
            var states = new BlockingCollection<DeviceStateInfo>();

            // Only Compliant, Uncompliant and Unknown devices are evaluated; devices in any other
            // state are left as they are.
            Parallel.ForEach(dataSets.Where(x => x.DeviceInfo.DeviceState == DeviceState.Compliant || x.DeviceInfo.DeviceState == DeviceState.Uncompliant || x.DeviceInfo.DeviceState == DeviceState.Unknown), dataSet =>
            {
                // An unsynchronized SCCM device is skipped, so its device keeps its current state.
                if (dataSet.SccmDevice.Synchronized)
                {
                    var messages = DeviceComparer.Compare(dataSet.DeviceInfo, dataSet.SccmDevice);

                    // No differences means compliant: an Uncompliant or Unknown device becomes
                    // Compliant, and one already Compliant adds nothing.
                    if (!messages.Any())
                    {
                        if (dataSet.DeviceInfo.DeviceState == DeviceState.Uncompliant || dataSet.DeviceInfo.DeviceState == DeviceState.Unknown)
                        {
                            states.Add(new DeviceStateInfo
                            {
                                ID = dataSet.DeviceInfo.ID,
                                LastState = dataSet.DeviceInfo.DeviceState,
                                State = DeviceState.Compliant,
                                ErrorArgument = null,
                                ErrorType = (DeviceStateMessageType)(-1)
                            });
                        }
                    }
                    else
                    {
                        // With differences, a Compliant or Unknown device becomes Uncompliant, and
                        // the first comparer message supplies the error argument and type.
                        if (dataSet.DeviceInfo.DeviceState == DeviceState.Compliant || dataSet.DeviceInfo.DeviceState == DeviceState.Unknown)
                        {
                            states.Add(new DeviceStateInfo
                            {
                                ID = dataSet.DeviceInfo.ID,
                                LastState = dataSet.DeviceInfo.DeviceState,
                                State = DeviceState.Uncompliant,
                                ErrorArgument = messages.FirstOrDefault().Argument,
                                ErrorType = messages.FirstOrDefault().MessageType
                            });
                        }
                    }
                }
            });

            // IDs of devices that matched at least one SCCM device by name, whether or not it was
            // synchronized.
            var sccmDeviceInfoIds = dataSets.Select(x => x.DeviceInfo.ID);

            // Devices with no SCCM match that are Compliant or Uncompliant become Unknown; Except
            // removes repeated IDs, and the join back to deviceInfos recovers each unmatched
            // device's record.
            Parallel.ForEach(deviceInfos.Select(x => x.ID).Except(sccmDeviceInfoIds).Join(deviceInfos, a => a, b => b.ID, (a, b) => b).Where(x => x.DeviceState == DeviceState.Compliant || x.DeviceState == DeviceState.Uncompliant), dataSet =>
            {
                states.Add(new DeviceStateInfo
                {
                    ID = dataSet.ID,
                    LastState = dataSet.DeviceState,
                    State = DeviceState.Unknown,
                    ErrorArgument = null,
                    ErrorType = 0
                });
            });

            Log.DebugFormat("CheckDeviceStates done, Count='{0}'", states.Count);
            return states.ToList();
        }

        /// <summary>
        /// Does nothing if a thread already exists.
        /// </summary>
        private void Start()
        {
            if (thread == null)
            {
                Log.Debug("Start");

                eventStarted = new ManualResetEvent(false);
                terminated = false;
                thread = new Thread(Execute);
                thread.Name = "DeviceStateMonitorThread";
                thread.Priority = ThreadPriority.Normal;
                thread.Start();

                // Waiting here ensures the worker has already called Set on eventStarted before
                // the event is disposed and nulled.
                eventStarted.WaitOne();
                eventStarted.Dispose();
                eventStarted = null;

                Log.Info("Started");
            }
        }

        /// <summary>
        /// Blocks until the worker finishes its current cycle, which may include a full database
        /// update, before clearing the thread reference.
        /// </summary>
        private void Stop()
        {
            if (thread != null)
            {
                Log.Debug("Stop");

                terminated = true;
                thread.Join();

                thread = null;
                terminated = false;

                Log.Info("Stopped");
            }
        }

        /// <summary>
        /// One polling cycle; any exception is logged and swallowed, so the worker loop keeps
        /// running after a failed cycle.
        /// </summary>
        private void UpdateDeviceStates()
        {
            try
            {
                Log.Debug("UpdateDeviceStates");

                var deviceInfos = deviceInfoReader.ListDeviceInfos();
                var sccmDevices = sccmDeviceProvider.ListSccmDevices();

                var deviceStates = CheckDeviceStates(deviceInfos, sccmDevices);
                var count = 0;

                // The database is called only when there is at least one change; otherwise count
                // stays 0.
                if (deviceStates.Any())
                {
                    count = dbManager.UpdateDeviceStates(deviceStates);
                }

                Log.InfoFormat("UpdateDeviceStates done, Count='{0}'", count);
            }
            catch (Exception ex)
            {
                Log.Error("UpdateDeviceStates failed", ex);
            }
        }

        private void Execute()
        {
            eventStarted.Set();

            while (!terminated)
            {
                UpdateDeviceStates();

                // CheckInterval is taken as seconds: with 30, the inner loop sleeps 60 slices of
                // 500 ms, and with 0 the next cycle starts at once.
                var delay = new TimeSpan(0, 0, deviceStateMonitorConfig.CheckInterval);

                while (delay.TotalSeconds > 0 && !terminated)
                {
                    var sleep = new TimeSpan(0, 0, 0, 0, 500);
                    Thread.Sleep(sleep);
                    delay = delay.Subtract(sleep);
                }
            }

            Log.Debug("Stopped");
        }
    }
}
