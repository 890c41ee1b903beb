using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading;
using Microsoft.ConfigurationManagement.ManagementProvider;
using Microsoft.ConfigurationManagement.ManagementProvider.WqlQueryEngine;
using log4net;

namespace Velvenor.ZenveVik.Management.Sccm
{
    /// <summary>
    /// Keeps the site's devices (SMS_R_System) with their device variables (SMS_MachineSettings) in
    /// memory. Once started, a worker thread reads them again every check interval through its own
    /// WMI connection to the SMS Provider; the List/Get methods answer from the last read.
    /// </summary>
    internal class SccmDeviceProvider : IInternalSccmDeviceProvider
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private readonly SccmProxyConfig sccmProxyConfig;
        private readonly TimeSpan intervalTime;
        private readonly object syncRoot = new object();

        private Dictionary<int, SccmDevice> devices;
        private SmsNamedValuesDictionary namedValues;
        private WqlConnectionManager connection;
        private bool connected;

        private ManualResetEvent eventStarted;
        private bool terminated;
        private Thread thread;
        private bool disposed;

        public SccmDeviceProvider(SccmProxyConfig sccmProxyConfig, int checkInterval)
        {
            if (sccmProxyConfig == null)
                throw new ArgumentNullException("sccmProxyConfig");

            this.sccmProxyConfig = sccmProxyConfig;
            this.intervalTime = new TimeSpan(0, 0, checkInterval);

            this.devices = new Dictionary<int, SccmDevice>();
            this.namedValues = new SmsNamedValuesDictionary();
            this.connection = new WqlConnectionManager(this.namedValues);
        }

        public ICollection<SccmDevice> ListSccmDevices()
        {
            lock (syncRoot)
            {
                return devices.Values.ToList();
            }
        }

        public ICollection<SccmDeviceInfo> ListSccmDeviceInfos()
        {
            lock (syncRoot)
            {
                return devices.Values.Select(x => new SccmDeviceInfo
                {
                    ResourceID = x.ResourceID,
                    Name = x.Name,
                    SMBiosGuid = x.SMBiosGuid,
                    MacAddresses = x.MacAddresses
                }).ToList<SccmDeviceInfo>();
            }
        }

        /// <summary>
        /// Returns null when the device was not there at the last read.
        /// </summary>
        public SccmDevice GetSccmDevice(int resourceID)
        {
            lock (syncRoot)
            {
                SccmDevice device;
                return devices.TryGetValue(resourceID, out device) ? device : null;
            }
        }

        public void Start()
        {
            if (this.thread == null)
            {
                Log.Debug("Start");

                this.eventStarted = new ManualResetEvent(false);
                this.terminated = false;
                this.thread = new Thread(Execute)
                {
                    Name = "SccmDeviceProviderThread",
                    Priority = ThreadPriority.Normal
                };
                Log.DebugFormat("IntervalTime='{0}'", this.intervalTime);

                this.thread.Start();

                this.eventStarted.WaitOne();
                this.eventStarted.Dispose();
                this.eventStarted = null;

                Log.Info("Started");
            }
        }

        public void Stop()
        {
            if (this.thread != null)
            {
                Log.Debug("Stop");

                this.terminated = true;
                this.thread.Join();
                this.thread = null;
                this.terminated = false;

                this.connection.Close();
                this.connected = false;

                Log.Info("Stopped");
            }
        }

        public void Dispose()
        {
            if (!this.disposed)
            {
                this.Stop();
                this.namedValues.Clear();
                this.disposed = true;
            }
        }

        private void Execute()
        {
            this.eventStarted.Set();

            while (!this.terminated)
            {
                try
                {
                    this.RefreshDevices();
                }
                catch (Exception ex)
                {
                    Log.Error("RefreshDevices failed", ex);
                }

                int sleepTime = (int)this.intervalTime.TotalMilliseconds;

                // Sleeps in 500 ms slices so a Stop is noticed within about half a second.
                while (!this.terminated && sleepTime > 0)
                {
                    Thread.Sleep(500);
                    sleepTime -= 500;
                }
            }
        }

        /// <summary>
        /// Reads all devices and all machine settings. A device whose settings can't be loaded is
        /// kept with its last known variables and Synchronized false.
        /// </summary>
        private void RefreshDevices()
        {
            Log.Debug("RefreshDevices");

            // The site is read outside the lock (only this thread uses the connection); the
            // lock covers the swap, so readers see either the last or the new read.
            var result = new Dictionary<int, SccmDevice>();
            OpenWqlConnection();

            using (IResultObject systems = connection.QueryProcessor.ExecuteQuery("SELECT * FROM SMS_R_System"))
            {
                foreach (IResultObject system in systems)
                {
                    Guid smBiosGuid;
                    var device = new SccmDevice
                    {
                        ResourceID = system["ResourceID"].IntegerValue,
                        Name = system["NetbiosName"].StringValue,
                        SMBiosGuid = Guid.TryParse(system["SMBIOSGUID"].StringValue, out smBiosGuid) ? smBiosGuid : (Guid?)null,
                        MacAddresses = (system["MACAddresses"].StringArrayValue ?? new string[0]).ToList(),
                        DeviceVariables = new List<DeviceVariableItem>(),
                        Synchronized = true
                    };
                    result[device.ResourceID] = device;
                }
            }

            using (IResultObject machineSettings = connection.QueryProcessor.ExecuteQuery("SELECT * FROM SMS_MachineSettings"))
            {
                foreach (IResultObject machineSetting in machineSettings)
                {
                    SccmDevice device;
                    if (!result.TryGetValue(machineSetting["ResourceID"].IntegerValue, out device))
                        continue;

                    try
                    {
                        // The query result does not carry MachineVariables; Get loads them.
                        machineSetting.Get();
                        device.DeviceVariables = machineSetting.GetArrayItems("MachineVariables").Select(x => new DeviceVariableItem
                        {
                            Name = x["Name"].StringValue,
                            Value = x["Value"].StringValue
                        }).ToList();
                    }
                    catch (Exception ex)
                    {
                        Log.Warn(string.Format("Read device variables failed, ResourceID='{0}'", device.ResourceID), ex);
                        var lastDevice = GetSccmDevice(device.ResourceID);
                        if (lastDevice != null)
                            device.DeviceVariables = lastDevice.DeviceVariables;
                        device.Synchronized = false;
                    }
                }
            }

            lock (syncRoot)
            {
                devices = result;
            }

            Log.DebugFormat("RefreshDevices done, Count='{0}'", result.Count);
        }

        private void OpenWqlConnection()
        {
            if (!this.connected)
            {
                try
                {
                    // As in SccmProxy: on the server itself, connect without credentials.
                    string v_Server = this.sccmProxyConfig.CMWmiHostName;

                    if (Dns.GetHostName().ToUpper() == v_Server.ToUpper())
                        this.connected = this.connection.Connect(v_Server);
                    else if (!string.IsNullOrEmpty(this.sccmProxyConfig.CMWmiUserName))
                        this.connected = this.connection.Connect(v_Server, this.sccmProxyConfig.CMWmiUserName, this.sccmProxyConfig.CMWmiPassword);
                    else
                        this.connected = this.connection.Connect(v_Server);
                }
                catch (Exception)
                {
                    this.connected = false;
                    throw;
                }
            }
        }
    }
}
