using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using log4net;
using Velvenor.ZenveVik.Management.Common;
using Velvenor.ZenveVik.Management.Common.WindowsUpdates;
using Velvenor.ZenveVik.Management.DataAccess;
using Velvenor.ZenveVik.Management.Sccm;
using WindowsUpdateScanState = Velvenor.ZenveVik.Management.Common.WindowsUpdates.WindowsUpdateScanState;
using WindowsUpdateState = Velvenor.ZenveVik.Management.Common.WindowsUpdates.WindowsUpdateState;

namespace Velvenor.ZenveVik.Management.Core
{
    /// <summary>
    /// Keeps per-device update compliance in the database current by polling the
    /// configuration-management proxy on a background thread, and answers compliance, scan and
    /// update-list queries for single devices and for sets of devices.
    /// </summary>
    public class WindowsUpdateManager : Module, IWindowsUpdateManagerInternal
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private readonly string dbConnection;
        private readonly WindowsUpdateManagerConfig windowsUpdateManagerConfig;

        private readonly ISccmWindowsUpdateManager sccmProxy;

        private ManualResetEvent eventStarted;
        private bool terminated;
        private Thread thread;

        public WindowsUpdateManager(string dbConnection, WindowsUpdateManagerConfig windowsUpdateManagerConfig, ISccmWindowsUpdateManager sccmProxy)
        {
            if (dbConnection == null)
                throw new ArgumentNullException("dbConnection");
            if (windowsUpdateManagerConfig == null)
                throw new ArgumentNullException("windowsUpdateManagerConfig");
            if (sccmProxy == null)
                throw new ArgumentNullException("sccmProxy");

            this.dbConnection = dbConnection;
            this.sccmProxy = sccmProxy;
            this.windowsUpdateManagerConfig = windowsUpdateManagerConfig;

            eventStarted = null;
            terminated = false;
            thread = null;
        }

        /// <summary>
        /// Only adds the row to the caller's context and does not save it, so the caller's
        /// SaveChanges decides whether it is stored. The row shares the device's ID and starts at 0
        /// compliance until the next poll fills it in.
        /// </summary>
        public void AddStateForNewDevice(int deviceID, ZenveVikEntities context)
        {
            var windowsUpdateState = new Management.DataAccess.WindowsUpdateState
            {
                ID = deviceID,
                ComplianceValueGlobal = 0,
                ComplianceValueCompany = 0,
                RefreshTime = DateTime.UtcNow
            };

            context.WindowsUpdateState.Add(windowsUpdateState);
        }

        /// <summary>
        /// Marks the row for removal in the caller's context; nothing is written until the caller
        /// saves.
        /// </summary>
        public void DeleteState(int deviceID, ZenveVikEntities context)
        {
            var windowsUpdateState = context.WindowsUpdateState.SingleOrDefault(x => x.ID == deviceID);

            context.WindowsUpdateState.Remove(windowsUpdateState);
        }

        /// <summary>
        /// Wraps the compliance data so summary and detail queries judge compliance against the
        /// same configured thresholds.
        /// </summary>
        public WindowsUpdateSummaryState CreateWindowsUpdateSummaryState(int complianceValueGlobal, int complianceValueCompany, DateTime refreshTime)
        {
            var windowsUpdateComplianceData = DoGetWindowsUpdateComplianceData(complianceValueGlobal, complianceValueCompany, refreshTime);

            var state = new WindowsUpdateSummaryState
            {
                WindowsUpdateComplianceData = windowsUpdateComplianceData,
            };

            return state;
        }

        public WindowsUpdateSummaryState GetWindowsUpdateSummaryState(int deviceID)
        {
            try
            {
                Log.Debug("GetWindowsUpdateSummaryState");

                using (var context = new ZenveVikEntities(dbConnection))
                {
                    var windowsUpdateState = context.WindowsUpdateState.SingleOrDefault(x => x.ID == deviceID);
                    if (windowsUpdateState == null)
                    {
                        throw new EcmServerException("DEVICE_NOT_FOUND");
                    }

                    var state = CreateWindowsUpdateSummaryState(windowsUpdateState.ComplianceValueGlobal, windowsUpdateState.ComplianceValueCompany, windowsUpdateState.RefreshTime);

                    Log.Debug("GetWindowsUpdateSummaryState done");

                    return state;
                }
            }
            catch (EcmServerException ex)
            {
                Log.Error("GetWindowsUpdateSummaryState failed", ex);

                throw;
            }
            catch (Exception ex)
            {
                Log.Error("GetWindowsUpdateSummaryState failed", ex);

                throw new EcmServerException("GET_WINDOWS_UPDATE_SUMMARY_STATE_FAILED", ex);
            }
        }

        public WindowsUpdateComplianceInfo GetWindowsUpdateComplianceInfo(IEnumerable<ProfileDeviceAccessItem> accessItems)
        {
            try
            {
                Log.Debug("GetWindowsUpdateComplianceInfo");

                using (var context = new ZenveVikEntities(dbConnection))
                {
                    // Devices with no state row drop out of the join and are not counted. A device
                    // ID given twice is counted twice.
                    var windowsUpdateStates = from a in accessItems.Select(x => x.DeviceID)
                                              join b in context.WindowsUpdateState on a equals b.ID
                                              select b;

                    var info = DoGetWindowsUpdateComplianceInfo(windowsUpdateStates);

                    Log.Debug("GetWindowsUpdateComplianceInfo done");

                    return info;
                }
            }
            catch (Exception ex)
            {
                Log.Error("GetWindowsUpdateComplianceInfo failed", ex);

                throw new EcmServerException("GET_WINDOWS_UPDATE_COMPLIANCE_INFO", ex);
            }
        }

        public WindowsUpdateComplianceData GetWindowsUpdateComplianceData(int deviceID)
        {
            try
            {
                Log.Debug("GetWindowsUpdateComplianceData");

                using (var context = new ZenveVikEntities(dbConnection))
                {
                    var windowsUpdateState = context.WindowsUpdateState.SingleOrDefault(x => x.ID == deviceID);
                    if (windowsUpdateState == null)
                    {
                        throw new EcmServerException("DEVICE_NOT_FOUND");
                    }

                    var data = DoGetWindowsUpdateComplianceData(windowsUpdateState.ComplianceValueGlobal, windowsUpdateState.ComplianceValueCompany, windowsUpdateState.RefreshTime);

                    Log.Debug("GetWindowsUpdateComplianceData done");

                    return data;
                }
            }
            catch (Exception ex)
            {
                Log.Error("GetWindowsUpdateComplianceData failed", ex);

                throw new EcmServerException("GET_WINDOWS_UPDATE_COMPLIANCE_STATE_FAILED", ex);
            }
        }

        public WindowsUpdateScanData GetWindowsUpdateScanData(int deviceID)
        {
            try
            {
                Log.Debug("GetWindowsUpdateScanData");

                using (var context = new ZenveVikEntities(dbConnection))
                {
                    var device = context.Device.SingleOrDefault(x => x.ID == deviceID);
                    if (device == null)
                    {
                        throw new EcmServerException("DEVICE_NOT_FOUND");
                    }

                    WindowsUpdateScanData windowsUpdateScanState;
                    // The proxy is looked up by device name, not by database ID, so a renamed
                    // device matches only under its current name.
                    var windowsUpdateScanEntry = sccmProxy.GetWindowsUpdateScanEntry(device.Name);
                    if (windowsUpdateScanEntry != null)
                    {
                        windowsUpdateScanState = new WindowsUpdateScanData
                        {
                            LastScanTime = windowsUpdateScanEntry.LastScanTime,
                            LastScanState = GetWindowsUpdateScanState(windowsUpdateScanEntry.LastScanState),
                            LastStatusMessageID = windowsUpdateScanEntry.LastStatusMessageID,
                            LastStatusMessageName = windowsUpdateScanEntry.LastStatusMessageName,
                            LastWuaVersion = windowsUpdateScanEntry.LastWuaVersion,
                            LastScanPackageLocation = windowsUpdateScanEntry.LastScanPackageLocation,
                            LastScanPackageVersion = windowsUpdateScanEntry.LastScanPackageVersion
                        };
                    }
                    else
                    {
                        // With no scan entry, the result still has a value: NoHistory with
                        // DateTime.MinValue as the scan time, and every other field null.
                        windowsUpdateScanState = new WindowsUpdateScanData
                        {
                            LastScanTime = DateTime.MinValue,
                            LastScanState = WindowsUpdateScanState.NoHistory,
                            LastStatusMessageID = null,
                            LastStatusMessageName = null,
                            LastWuaVersion = null,
                            LastScanPackageLocation = null,
                            LastScanPackageVersion = null
                        };
                    }

                    Log.Debug("GetWindowsUpdateScanData done");

                    return windowsUpdateScanState;
                }
            }
            catch (Exception ex)
            {
                Log.Error("GetWindowsUpdateScanData failed", ex);

                throw new EcmServerException("GET_WINDOWS_UPDATE_SCAN_STATE_FAILED", ex);
            }
        }

        public ICollection<WindowsUpdateData> ListWindowsUpdateDataItems(int deviceID, WindowsUpdateDataFilter filter)
        {
            try
            {
                Log.Debug("ListWindowsUpdateDataItems");

                using (var context = new ZenveVikEntities(dbConnection))
                {
                    var device = context.Device.SingleOrDefault(x => x.ID == deviceID);
                    if (device == null)
                    {
                        throw new EcmServerException("DEVICE_NOT_FOUND");
                    }

                    // Entries come back one row per update group membership and are merged per
                    // update below.
                    var windowsUpdateDataEntries = ListWindowsUpdateDataEntries(device.Name, filter);
                    var windowsUpdateDataItems = CreateWindowsUpdateDataItems(windowsUpdateDataEntries);

                    Log.Debug("ListWindowsUpdateDataItems done");

                    return windowsUpdateDataItems;
                }
            }
            catch (Exception ex)
            {
                Log.Error("ListWindowsUpdateDataItems failed", ex);

                throw new EcmServerException("LIST_WINDOWS_UPDATE_DATA_ITEMS_FAILED", ex);
            }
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

        protected virtual void Start()
        {
            if (thread == null)
            {
                Log.Debug("Start");

                // A new event and a reset flag are needed on every Start, because Stop and the
                // previous Start leave neither in a reusable state.
                eventStarted = new ManualResetEvent(false);
                terminated = false;

                thread = new Thread(Execute)
                {
                    Name = "WindowsUpdateManagerThread",
                    Priority = ThreadPriority.Normal
                };

                thread.Start();
                // Blocks until the worker has entered Execute. The event is disposed only after
                // that, so Execute must call Set before anything else.
                eventStarted.WaitOne();
                eventStarted.Dispose();
                eventStarted = null;

                Log.Info("Started");
            }
        }

        protected virtual void Stop()
        {
            if (thread != null)
            {
                Log.Debug("Stop");

                // The worker checks this flag between 500 ms sleeps and between polls. Join can
                // therefore wait up to about half a second, plus the rest of any poll already
                // running.
                terminated = true;
                thread.Join();
                thread = null;
                // Reset so a later Start begins with a worker that runs instead of one that stops
                // at once.
                terminated = false;

                Log.Info("Stopped");
            }
        }

        protected virtual WindowsUpdateComplianceInfo DoGetWindowsUpdateComplianceInfo(IEnumerable<Management.DataAccess.WindowsUpdateState> windowsUpdateStates)
        {
            // Every RangeValue is listed so that buckets with no devices can be added with a count
            // of zero.
            var range = (RangeValue[])Enum.GetValues(typeof(RangeValue));

            var globalItems = windowsUpdateStates.Select(x => new
            {
                Label = x.ComplianceValueGlobal < 100 ? (RangeValue)(x.ComplianceValueGlobal/10) : RangeValue.Range90_100,
                Value = x.ComplianceValueGlobal
            }).GroupBy(x => x.Label).Select(g =>
                new WindowsUpdateComplianceItem
                {
                    RangeValue = g.Key,
                    NumDevices = g.Count()
                }).ToList();

            // Adds a zero-count item for each bucket no device fell into, so every range appears
            // exactly once in the result.
            var missingGlobalItems = range.Except(globalItems.Select(x => x.RangeValue)).Select(x =>
                new WindowsUpdateComplianceItem
                {
                    RangeValue = x,
                    NumDevices = 0
                });
            globalItems.AddRange(missingGlobalItems);

            var companyItems = windowsUpdateStates.Select(x => new
            {
                Label = x.ComplianceValueCompany < 100 ? (RangeValue)(x.ComplianceValueCompany / 10) : RangeValue.Range90_100,
                Value = x.ComplianceValueCompany
            }).GroupBy(x => x.Label).Select(g =>
                new WindowsUpdateComplianceItem
                {
                    RangeValue = g.Key,
                    NumDevices = g.Count()
                }).ToList();

            var missingCompanyItems = range.Except(companyItems.Select(x => x.RangeValue)).Select(x =>
                new WindowsUpdateComplianceItem
                {
                    RangeValue = x,
                    NumDevices = 0
                });
            companyItems.AddRange(missingCompanyItems);

            // Sorted by the enum's value, so consumers get the buckets in ascending order.
            return new WindowsUpdateComplianceInfo
            {
                GlobalComplianceItems = globalItems.OrderBy(x => x.RangeValue),
                CompanyComplianceItems = companyItems.OrderBy(x => x.RangeValue)
            };
        }

        protected virtual WindowsUpdateComplianceData DoGetWindowsUpdateComplianceData(int complianceValueGlobal, int complianceValueCompany, DateTime refreshTime)
        {
            // The threshold is inclusive: a value equal to the configured percentage counts as
            // compliant.
            var complianceStateGlobal = complianceValueGlobal >= windowsUpdateManagerConfig.ComplianceGlobalPercentage ? WindowsUpdateComplianceState.Compliant : WindowsUpdateComplianceState.NonCompliant;
            var complianceStateCompany = complianceValueCompany >= windowsUpdateManagerConfig.ComplianceCompanyPercentage ? WindowsUpdateComplianceState.Compliant : WindowsUpdateComplianceState.NonCompliant;

            var data = new WindowsUpdateComplianceData
            {
                ComplianceStateGlobal = complianceStateGlobal,
                ComplianceStateCompany = complianceStateCompany,
                ComplianceValueGlobal = complianceValueGlobal,
                ComplianceValueCompany = complianceValueCompany,
                RefreshTime = refreshTime
            };

            return data;
        }

        /// <summary>
        /// Turns a compliance fraction into a whole percentage. For example, 0.876 rounds to 0.88
        /// and becomes 88. Math.Round rounds halves to even by default, so 0.125 gives 0.12 and
        /// becomes 12. Negative input gives 0.
        /// </summary>
        private static int RoundComplianceValue(double value)
        {
            if (value < 0.0)
            {
                return 0;
            }

            if (value > 1.0)
            {
                return 100;
            }

            return Convert.ToInt32(Math.Round(value, 2)*100.0);
        }

        private static WindowsUpdateScanState GetWindowsUpdateScanState(Management.Sccm.WindowsUpdateScanState state)
        {
            switch (state)
            {
                case Management.Sccm.WindowsUpdateScanState.Success:
                    return WindowsUpdateScanState.Idle;
                case Management.Sccm.WindowsUpdateScanState.Scanning:
                    return WindowsUpdateScanState.Scanning;
                // Any scan state other than Idle or Scanning, including values added to the proxy
                // enum later, is reported as NoHistory.
                default:
                    return WindowsUpdateScanState.NoHistory;
            }
        }

        private static WindowsUpdateClassification GetWindowsUpdateClassification(Management.Sccm.WindowsUpdateDataClassification classification)
        {
            switch (classification)
            {
                case Management.Sccm.WindowsUpdateDataClassification.EssentialSetup:
                    return WindowsUpdateClassification.General;
                case Management.Sccm.WindowsUpdateDataClassification.CriticalUpdates:
                    return WindowsUpdateClassification.CrititcalUpdates;
                case Management.Sccm.WindowsUpdateDataClassification.Updates:
                    return WindowsUpdateClassification.Updates;
                case Management.Sccm.WindowsUpdateDataClassification.UpdateRollups:
                    return WindowsUpdateClassification.RollupsAndSP;
                case Management.Sccm.WindowsUpdateDataClassification.Drivers:
                    return WindowsUpdateClassification.Drivers;
                case Management.Sccm.WindowsUpdateDataClassification.DefinitionUpdates:
                    return WindowsUpdateClassification.DefintionUpdates;
                case Management.Sccm.WindowsUpdateDataClassification.Tools:
                    return WindowsUpdateClassification.Tools;
                // Classifications that are not mapped fall back to Other.
                default:
                    return WindowsUpdateClassification.Other;
            }
        }

        private static WindowsUpdateSeverity GetWindowsUpdateSeverity(Management.Sccm.WindowsUpdateDataSeverity severity)
        {
            switch (severity)
            {
                case Management.Sccm.WindowsUpdateDataSeverity.MoreInfo:
                    return WindowsUpdateSeverity.MoreInfo;
                case Management.Sccm.WindowsUpdateDataSeverity.Low:
                    return WindowsUpdateSeverity.Low;
                case Management.Sccm.WindowsUpdateDataSeverity.Moderate:
                    return WindowsUpdateSeverity.Moderate;
                case Management.Sccm.WindowsUpdateDataSeverity.Important:
                    return WindowsUpdateSeverity.Important;
                case Management.Sccm.WindowsUpdateDataSeverity.Critical:
                    return WindowsUpdateSeverity.Critical;
                // Severities that are not mapped fall back to Unspecified.
                default:
                    return WindowsUpdateSeverity.Unspecified;
            }
        }

        private static WindowsUpdateState GetWindowsUpdateState(Management.Sccm.WindowsUpdateDataState state)
        {
            switch (state)
            {
                case Management.Sccm.WindowsUpdateDataState.Available:
                    return WindowsUpdateState.Available;
                case Management.Sccm.WindowsUpdateDataState.Submited:
                    return WindowsUpdateState.Submited;
                case Management.Sccm.WindowsUpdateDataState.Detecting:
                    return WindowsUpdateState.Detecting;
                case Management.Sccm.WindowsUpdateDataState.PreDownload:
                    return WindowsUpdateState.PreDownload;
                case Management.Sccm.WindowsUpdateDataState.DownloadingUpdate:
                    return WindowsUpdateState.DownloadingUpdate;
                case Management.Sccm.WindowsUpdateDataState.Wait:
                    return WindowsUpdateState.Wait;
                case Management.Sccm.WindowsUpdateDataState.Evaluating:
                    return WindowsUpdateState.Evaluating;
                case Management.Sccm.WindowsUpdateDataState.InstallingUpdate:
                    return WindowsUpdateState.InstallingUpdate;
                case Management.Sccm.WindowsUpdateDataState.PendingSystemRestart:
                    return WindowsUpdateState.PendingSoftReboot;
                case Management.Sccm.WindowsUpdateDataState.PendingHardReboot:
                    return WindowsUpdateState.PendingHardReboot;
                case Management.Sccm.WindowsUpdateDataState.WmiError:
                    return WindowsUpdateState.WmiError;
                case Management.Sccm.WindowsUpdateDataState.GeneralFailure:
                    return WindowsUpdateState.GeneralFailure;
                case Management.Sccm.WindowsUpdateDataState.Unknown:
                    return WindowsUpdateState.Unknown;
                // Every proxy state that is not listed above maps to Installed.
                default:
                    return WindowsUpdateState.Installed;
            }
        }

        private static ICollection<WindowsUpdateData> CreateWindowsUpdateDataItems(IEnumerable<WindowsUpdateDataEntry> windowsUpdateDataEntries)
        {
            // The key holds every field except GroupName. Rows for the same update that differ
            // only in group are merged into one item, and their non-null group names are gathered
            // into UpdateGroupNames.
            return windowsUpdateDataEntries.GroupBy(x =>
                new
                {
                    x.ConfigurationItemID,
                    x.Name,
                    x.Vendor,
                    x.ArticleID,
                    x.BulletinID,
                    x.Description,
                    x.InfoUrl,
                    x.Classification,
                    x.Severity,
                    x.DateReleasedOrRevised,
                    x.LastStatusCheckTime,
                    x.LastErrorCode,
                    x.State,
                    x.Deployed,
                    x.Installed
                }).Select(g => new WindowsUpdateData
                {
                    ConfigurationItemID = g.Key.ConfigurationItemID,
                    Name = g.Key.Name,
                    UpdateGroupNames = g.Where(x => x.GroupName != null).Select(x => x.GroupName).ToList(),
                    VendorName = g.Key.Vendor,
                    ArticleID = g.Key.ArticleID,
                    BulletinID = g.Key.BulletinID,
                    Description = g.Key.Description,
                    InfoUrl = g.Key.InfoUrl,
                    Classification = GetWindowsUpdateClassification(g.Key.Classification),
                    Severity = GetWindowsUpdateSeverity(g.Key.Severity),
                    DateReleasedOrRevised = g.Key.DateReleasedOrRevised,
                    LastStatusCheckTime = g.Key.LastStatusCheckTime,
                    LastErrorCode = g.Key.LastErrorCode,
                    State = GetWindowsUpdateState(g.Key.State),
                    Installed = g.Key.Installed,
                    Deployed = g.Key.Deployed
                }).ToList();
        }

        private void UpdateWindowsUpdateStates(IEnumerable<WindowsUpdateComplianceEntry> windowsUpdateComplianceEntries)
        {
            if (windowsUpdateComplianceEntries == null)
            {
                throw new ArgumentNullException("windowsUpdateComplianceEntries");
            }

            try
            {
                Log.Debug("UpdateWindowsUpdateStates");

                using (var context = new ZenveVikEntities(dbConnection))
                {
                    // All devices are loaded into memory and joined on upper-cased names, so
                    // matching ignores case. Exec has already reduced the entries to one per
                    // upper-cased name, so each device gets at most one match.
                    var joins = context.Device.Include("WindowsUpdateState").ToList().Join(windowsUpdateComplianceEntries, a => a.Name.ToUpper(), b => b.DeviceName.ToUpper(), (a, b) => new { Key = a.ID, Value = b });
                    // One timestamp is used for every row in this pass, so refreshed rows and
                    // reset rows all show the same refresh time.
                    var refreshTime = DateTime.UtcNow;
                    foreach (var item in joins)
                    {
                        // Looked up by device ID, since the state row shares its key with the
                        // device.
                        var windowsUpdateState = context.WindowsUpdateState.SingleOrDefault(x => x.ID == item.Key);
                        windowsUpdateState.ComplianceValueGlobal = RoundComplianceValue(item.Value.ComplianceValueGlobal);
                        windowsUpdateState.ComplianceValueCompany = RoundComplianceValue(item.Value.ComplianceValueCompany);
                        windowsUpdateState.RefreshTime = refreshTime;
                    }

                    // State rows whose device had no compliance entry in this poll are reset to 0
                    // rather than left with old values.
                    var exceptedJoins = context.WindowsUpdateState.Select(x=>x.ID).ToList().Except(joins.Select(x => x.Key));
                    foreach(var item in exceptedJoins)
                    {
                        var windowsUpdateState = context.WindowsUpdateState.SingleOrDefault(x => x.ID == item);
                        windowsUpdateState.ComplianceValueGlobal = 0;
                        windowsUpdateState.ComplianceValueCompany = 0;
                        windowsUpdateState.RefreshTime = refreshTime;
                    }

                    // A single SaveChanges writes all updates and resets together, so a failure
                    // leaves the stored values as they were before this pass.
                    context.SaveChanges();

                    Log.DebugFormat("UpdateWindowsUpdateStates done, Count='{0}'", windowsUpdateComplianceEntries.Count());
                }
            }
            catch (Exception ex)
            {
                Log.Error("UpdateWindowsUpdateStates failed", ex);

                throw new EcmServerException("UPDATE_WINDOWS_UPDATE_STATES_FAILED", ex);
            }
        }

        private void Exec()
        {
            try
            {
                Log.Debug("Exec");

                // The proxy may return several entries for one device name. Only the entry with
                // the highest DeviceResourceID is kept for each name, compared without regard to
                // case.
                var windowsUpdateComplianceEntries = sccmProxy.ListWindowsUpdateComplianceEntries()
                    .GroupBy(a => a.DeviceName.ToUpper())
                    .Select(g => g.OrderByDescending(x => x.DeviceResourceID).FirstOrDefault());

                UpdateWindowsUpdateStates(windowsUpdateComplianceEntries);

                Log.Debug("Exec done");
            }
            catch (Exception ex)
            {
                // Exceptions are logged and not rethrown, so one failed poll does not end the
                // worker loop; the next attempt comes after the normal interval.
                Log.Error("Exec failed", ex);
            }
        }

        private void Execute()
        {
            eventStarted.Set();

            while (!terminated)
            {
                Exec();

                // CheckInterval is in seconds. A value of 0 or less skips the wait, so polls run
                // back to back.
                var interval = new TimeSpan(0, 0, windowsUpdateManagerConfig.CheckInterval);

                // The wait is cut into 500 ms slices so that Stop is noticed within about half a
                // second instead of after a full interval.
                while (interval.TotalSeconds > 0 && !terminated)
                {
                    var span = new TimeSpan(0, 0, 0, 0, 500);

                    Thread.Sleep(span);

                    interval = interval.Subtract(span);
                }
            }
        }

        /// <summary>
        /// Installed and NotInstalled choose which sources to read, and Deployed and NotDeployed
        /// narrow them. If neither of the last two is set, both deployed and not-deployed entries
        /// are included. If neither Installed nor NotInstalled is set, the list is empty.
        /// </summary>
        private IEnumerable<WindowsUpdateDataEntry> ListWindowsUpdateDataEntries(string deviceName, WindowsUpdateDataFilter filter)
        {
            var windowsUpdateDataEntries = new List<WindowsUpdateDataEntry>();

            if ((filter & WindowsUpdateDataFilter.Installed) == WindowsUpdateDataFilter.Installed)
            {
                var collection = sccmProxy.ListInstalledWindowsUpdateDataEntries(deviceName);

                // Installed updates come from one proxy call and are split by their Deployed flag
                // in memory.
                if (!(filter.HasFlag(WindowsUpdateDataFilter.Deployed)) && (!(filter.HasFlag(WindowsUpdateDataFilter.NotDeployed))))
                {
                    windowsUpdateDataEntries.AddRange(collection);
                }
                else
                {
                    if ((filter.HasFlag(WindowsUpdateDataFilter.Deployed)))
                    {
                        windowsUpdateDataEntries.AddRange(collection.Where(x => x.Deployed));
                    }

                    if ((filter.HasFlag(WindowsUpdateDataFilter.NotDeployed)))
                    {
                        windowsUpdateDataEntries.AddRange(collection.Where(x => !x.Deployed));
                    }
                }
            }

            // Updates that are not installed come from two separate proxy calls, one for deployed
            // and one for not deployed, and each is called only when its flag allows it.
            if ((filter & WindowsUpdateDataFilter.NotInstalled) == WindowsUpdateDataFilter.NotInstalled)
            {
                if (!(filter.HasFlag(WindowsUpdateDataFilter.Deployed)) && (!(filter.HasFlag(WindowsUpdateDataFilter.NotDeployed))))
                {
                    var deployedCollection = sccmProxy.ListUninstalledDeployedWindowsUpdateDataEntries(deviceName);
                    windowsUpdateDataEntries.AddRange(deployedCollection);

                    var notDeployedCollection = sccmProxy.ListUninstalledNotDeployedWindowsUpdateDataEntries(deviceName);
                    windowsUpdateDataEntries.AddRange(notDeployedCollection);
                }
                else
                {
                    if ((filter.HasFlag(WindowsUpdateDataFilter.Deployed)))
                    {
                        var deployedCollection = sccmProxy.ListUninstalledDeployedWindowsUpdateDataEntries(deviceName);
                        windowsUpdateDataEntries.AddRange(deployedCollection);
                    }

                    if ((filter.HasFlag(WindowsUpdateDataFilter.NotDeployed)))
                    {
                        var notDeployedCollection = sccmProxy.ListUninstalledNotDeployedWindowsUpdateDataEntries(deviceName);
                        windowsUpdateDataEntries.AddRange(notDeployedCollection);
                    }
                }
            }

            return windowsUpdateDataEntries;
        }
    }
}
