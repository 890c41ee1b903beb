/*
 * Exposes one Configuration Manager site through a single class for device, collection,
 * user-relation, staging, software-deployment and update operations. Changes go through a lazily
 * opened WMI connection: writing methods call OpenWqlConnection first, then run provider methods
 * or modify instances. Lookups and reports open a fresh SqlConnection to the site database per
 * call and map reader columns by position into item objects. Device names become resource IDs
 * through GetDeviceResourceID or through a repeated SQL prologue that keeps the highest matching
 * ResourceID. Most public methods validate arguments up front, log start and end, and wrap
 * failures in SccmException.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Text;
using Microsoft.ConfigurationManagement.ManagementProvider;
using Microsoft.ConfigurationManagement.ManagementProvider.WqlQueryEngine;
using SrsResources;
using log4net;
using System.Net;

namespace Velvenor.ZenveVik.Management.Sccm
{
    /// <summary>
    /// One instance serves all of the implemented manager interfaces and shares one WMI connection
    /// and one configuration among them. After Dispose the connection field is null, so no method
    /// that reaches OpenWqlConnection may run on a disposed instance. The SQL-only methods still
    /// open their own connections from the configuration, which Dispose does not clear.
    /// </summary>
    internal class SccmProxy : ISccmProxy, ISccmWindowsUpdateManager, ISccmSoftwareManager, ISccmStagingManager, IStatusViewerManager, IDisposable
    {
        /// <summary>
        /// A single static logger for the class, named after the declaring type found through
        /// reflection. Every method writes its start, end and failure messages through it, so all
        /// entries share one logger name and can be filtered together.
        /// </summary>
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);  

        #region Private Fields

        /// <summary>
        /// Guards Dispose(bool) so the cleanup runs only once. A second Dispose call, or the
        /// finalizer after an explicit Dispose, finds the flag set and does nothing.
        /// </summary>
        private bool disposed;
        /// <summary>
        /// True only after a Connect call has returned true. OpenWqlConnection reads it under a
        /// lock and returns early when it is set, so one successful connect serves every later WMI
        /// call. Dispose sets it back to false.
        /// </summary>
        private bool connected;

        /// <summary>
        /// Dictionary handed to the connection manager in the constructor and read back after
        /// connecting. GetMetaData reads provider and site keys from it, and UpdateDeviceVariables
        /// takes ConnectedSiteCode from it when it creates a new machine settings instance. Dispose
        /// clears it and drops the reference.
        /// </summary>
        private SmsNamedValuesDictionary namedValues;
        /// <summary>
        /// WMI connection to the site provider. It is created unconnected in the constructor and
        /// connected only by OpenWqlConnection. Dispose closes it and sets it to null.
        /// </summary>
        private WqlConnectionManager connection;

        /// <summary>
        /// Configuration for both access paths: the SQL connection string and optional command
        /// timeout used by every SqlConnection and SqlCommand here, and the WMI host name with
        /// optional user name and password used by OpenWqlConnection.
        /// </summary>
        private readonly SccmProxyConfig sccmProxyConfig;
        /// <summary>
        /// Helper that does the work behind ListStatusViewerMessages. It gets the same connection
        /// string and timeout as the rest of the class and does not use the WMI connection.
        /// </summary>
        private StatusViewerManager statusViewerManager;

        #endregion Public and ProtectedInternal Fields

        #region Constructors

        /// <summary>
        /// Only builds objects; no network or database call happens here. The WMI connection opens
        /// later on first use, so a wrong host name or wrong credentials surface as an
        /// SccmException from the first method that needs WMI. A null config throws here at once,
        /// because CMConnectionString is read while building the status viewer helper.
        /// </summary>
        public SccmProxy(SccmProxyConfig sccmProxyConfig)
        {
            this.disposed = false;
            this.sccmProxyConfig = sccmProxyConfig;
            this.connected = false;

            this.namedValues = new SmsNamedValuesDictionary();
            this.connection = new WqlConnectionManager(this.namedValues);
            this.statusViewerManager = new StatusViewerManager(this.sccmProxyConfig.CMConnectionString, this.sccmProxyConfig.CMCommandTimeout);
        }

        /// <summary>
        /// Finalizer path. It calls Dispose(false), which leaves the managed WMI objects alone and
        /// only marks the instance as disposed.
        /// </summary>
        ~SccmProxy()
        {
            this.Dispose(false);
        }

        #endregion Constructors

        #region Public Types, and Members

        /// <summary>
        /// Fixed collection ID returned unchanged by GetAllSystemsCollectionID. It is the only
        /// place the value is defined, so callers that target that collection get it from here.
        /// </summary>
        private const string AllSystemsCollectionID = "SMS00001";
        private const int CollectionAwaitRefresh = 5;

        public string GetAllSystemsCollectionID
        {
            get
            {
                return AllSystemsCollectionID;
            }
        }

        /// <summary>
        /// Add a device to SCCM. The device will be added to the "All Systems" collection.
        /// </summary>
        /// <param name="deviceName">The name of the device to add (required).</param>
        /// <param name="macAddress">The MAC address of the device to add (can be set to null if not used).</param>
        /// <param name="smBiosGuid">The SMBIOS GUID of the device to add (can be set to null if not used).</param>
        /// <param name="deviceVariableItems">Contains the device variables to be set (optional), can be set to null if first argument is true.</param>
        /// <param name="sccmDeviceCreated">Specifies if the new SCCM device was created or if a already existing SCCM device was found.</param>
        /// <returns>Returns the ResourceID of the newly create or already existing SCCM device.</returns>
        public Int32 AddDevice(string deviceName, string macAddress, Guid? smBiosGuid, IEnumerable<DeviceVariableItem> deviceVariableItems, out bool sccmDeviceCreated)
        {
            // Arguments are checked before any connection is opened. These ArgumentExceptions are
            // thrown outside the try block, so callers get them unwrapped, unlike every error
            // raised inside it.
            if (string.IsNullOrEmpty(deviceName))
                throw new ArgumentException("deviceName is null or empty");
            // At least one hardware identifier is required. A MAC without a GUID, or a GUID
            // without a MAC, both pass; the missing one is sent to the provider as an empty string
            // below.
            if (string.IsNullOrEmpty(macAddress) && !smBiosGuid.HasValue)
                throw new ArgumentException("macAddress and/or smBiosGuid must be given");

            try
            {
                // The nullable GUID is logged through string formatting, so a missing GUID shows
                // as an empty value between the quotes.
                Log.DebugFormat("AddDevice, deviceName='{0}' macAddress='{1}' smBiosGuid='{2}'", deviceName, macAddress, smBiosGuid);

                // ImportMachineEntry is a provider method, so the WMI connection must be open
                // first. The call returns at once if an earlier call has already connected.
                OpenWqlConnection();

                // Parameters for the static SMS_Site.ImportMachineEntry method.
                // OverwriteExistingRecord is sent as false. The code then reads MachineExists from
                // the result and, when it is true, compares the stored record with the request
                // below before accepting it.
                var methodParameters = new Dictionary<string, object>();
                methodParameters.Add("NetbiosName", deviceName);
                methodParameters.Add("MACAddress", macAddress == null ? string.Empty : macAddress);
                // A GUID is sent in its default text form, 32 hex digits grouped by hyphens. A
                // null MAC becomes an empty string rather than null, so both identifiers always
                // reach the provider as strings.
                methodParameters.Add("SMBIOSGUID", smBiosGuid.HasValue ? smBiosGuid.ToString() : string.Empty);
                methodParameters.Add("OverwriteExistingRecord", false);

                // The out-parameter object stays alive for the whole using block, because
                // resourceID and MachineExists are read from it first and the block also covers
                // the conflict check and the variable update.
                using (IResultObject outParams = connection.ExecuteMethod("SMS_Site", "ImportMachineEntry", methodParameters))
                {
                    // When MachineExists is true, resourceID belongs to an existing record. That
                    // record is loaded and compared property by property below, and it is accepted
                    // only if name, GUID and MAC all agree with the request.
                    bool machineExists = outParams["MachineExists"].BooleanValue;
                    int resourceID = outParams["ResourceID"].IntegerValue;

                    if (machineExists == true)
                    {
                        // Loads the existing system record by its ResourceID to read the stored
                        // NetBIOS name, the MAC address list and the SMBIOS GUID text. The
                        // comparison helpers work on these raw values.
                        using (IResultObject machineInstance = connection.GetInstance(String.Format("SMS_R_System.ResourceID='{0}'", resourceID)))
                        {
                            //check for the old device name
                            string deviceNameFound = machineInstance.Properties["NetbiosName"].StringValue;
                            string[] macAddressesFound = machineInstance.Properties["MACAddresses"].StringArrayValue;
                            string smBiosGuidFound = machineInstance.Properties["SMBIOSGUID"].StringValue;

                            // The existing record is accepted only if all three agree: name
                            // without regard to case, GUID through SMBiosGuidIsMatched, MAC
                            // through MACAddressIsMatched. Example: request PC01 with MAC
                            // AA-BB-CC-DD-EE-FF and no GUID, record pc01 holding that MAC and no
                            // GUID -> all three match, so nothing is thrown and the old ResourceID
                            // is returned with sccmDeviceCreated false.
                            if (deviceNameFound.Equals(deviceName, StringComparison.InvariantCultureIgnoreCase) &&
                                SMBiosGuidIsMatched(smBiosGuid, smBiosGuidFound) && MACAddressIsMatched(macAddress, macAddressesFound))
                            {
                                // device with the given device name, SMBIOS GUID and MAC address already exists, so just break
                            }
                            else
                            {
                                // Builds the conflict text. The two branches differ by whether the
                                // stored name equals the requested one, which decides whether the
                                // message describes the stored record or the colliding
                                // identifiers.
                                StringBuilder errorMessage = new StringBuilder();
                                

                                // Same name but a differing GUID or MAC: the message lists what
                                // the stored record holds, writing 'NULL' for an empty GUID text
                                // or an empty MAC list, and ends with 'already exists'.
                                if (deviceNameFound.Equals(deviceName, StringComparison.InvariantCultureIgnoreCase))
                                {
                                    errorMessage.Append(string.Format("Device '{0}' with properties", deviceNameFound));
                                    if (!string.IsNullOrEmpty(smBiosGuidFound))
                                        errorMessage.Append(string.Format(" SMBiosGuid='{0}'", smBiosGuidFound));
                                    else
                                        errorMessage.Append(" SMBiosGuid:'NULL'");

                                    // An empty stored MAC list prints as 'NULL'; a non-empty one
                                    // is joined with comma and space, for example two stored
                                    // addresses appear as 'A, B'.
                                    if (macAddressesFound.Length > 0)
                                        errorMessage.Append(string.Format(", MACAddresses='{0}'", string.Join(", ", macAddressesFound)));
                                    else
                                        errorMessage.Append(", MACAddresses:'NULL'");

                                    errorMessage.Append(" already exists");
                                }
                                else
                                {
                                    // Different name: the provider matched on a hardware
                                    // identifier, so the message shows only the given identifiers
                                    // that equal stored ones and 'NULL' for the others, then names
                                    // the device already using them. A stored GUID text that is
                                    // not a valid GUID makes new Guid throw a FormatException,
                                    // which the general catch wraps into SccmException.
                                    errorMessage.Append(string.Format("Specified properties "));
                                    if (smBiosGuid.HasValue && !string.IsNullOrEmpty(smBiosGuidFound) && smBiosGuid.Equals(new Guid(smBiosGuidFound)))
                                        errorMessage.Append(string.Format(" SMBiosGuid='{0}'", smBiosGuid));
                                    else
                                        errorMessage.Append(" SMBiosGuid:'NULL'");

                                    // The given MAC is checked with the default Contains, which
                                    // compares exact text, so it is shown only when it appears in
                                    // the stored list with the same casing.
                                    if (!string.IsNullOrEmpty(macAddress) && macAddressesFound.Contains(macAddress))
                                        errorMessage.Append(string.Format(", MACAddress='{0}'", macAddress));
                                    else
                                        errorMessage.Append(", MACAddress:'NULL'");

                                    // The stored device name closes the message, so the caller
                                    // learns which existing device blocks the import.
                                    errorMessage.Append(string.Format(" already used for Device '{0}'", deviceNameFound));
                                }

                                // The built text is thrown as SccmException. The first catch below
                                // logs it and rethrows it unchanged, so callers see this conflict
                                // text directly as the message.
                                var errMsg = errorMessage.ToString();
                                if (!string.IsNullOrEmpty(errMsg))
                                    throw new SccmException(errMsg);
                            }
                        }
                    }

                    // Variables are applied both to a newly imported device and to an accepted
                    // existing one. With null or empty deviceVariableItems, UpdateDeviceVariables
                    // does nothing, and null is passed as the delete list so no variable is
                    // removed here.
                    UpdateDeviceVariables(resourceID, deviceVariableItems, null);

                    Log.DebugFormat("AddDevice done, resourceID='{0}'", resourceID);
                    // The out flag is set only on this success path. Any exception leaves through
                    // a catch, and the caller then gets no usable value for it.
                    sccmDeviceCreated = !machineExists;

                    return resourceID;
                }
            }
            catch (SccmException sex)
            {
                // SccmException from the conflict check is logged and rethrown with throw, so its
                // stack and message stay intact and the general catch below does not wrap it a
                // second time.
                Log.Error("AddDevice failed", sex);
                throw;
            }
            catch (Exception ex)
            {
                // Every other failure, whether WMI, SQL or GUID parsing, is logged and wrapped in
                // a new SccmException with this fixed message, keeping the original as the inner
                // exception.
                const string errorMessage = "AddDevice failed";
                Log.Error(errorMessage, ex);
                throw new SccmException(errorMessage, ex);
            }
        }

        /// <summary>
        /// Add devices to SCCM collection.
        /// </summary>
        /// <param name="collectionID">The ID of the collection where the devices should be added (required).</param>
        /// <param name="deviceNames">The names of the devices to add (required, minimum 1).</param>
        /// <returns>Returns true, if the devices were added successfully.</returns>
        public Boolean AddDevicesToCollection(string collectionID, params string[] deviceNames)
        {
            // Validation before any work. An empty deviceNames array passes and ends with no rule
            // change and a true result; a single null or empty name rejects the whole call before
            // anything is done.
            if (string.IsNullOrEmpty(collectionID))
                throw new ArgumentException("collectionID is null or empty");
            if (deviceNames == null)
                throw new ArgumentNullException("deviceNames");
            if (deviceNames.Count(x => string.IsNullOrEmpty(x)) > 0)
                throw new ArgumentException("deviceName is null or empty");

            try
            {
                Log.Debug("AddDevicesToCollection");

                bool result = false;
                // Membership rules change through provider methods on the collection object, so
                // the WMI connection is opened before the collection is loaded.
                OpenWqlConnection();

                IResultObject collectionObject = null;
                // Any failure to load the collection, including a WMI error unrelated to the ID,
                // is reported as an unknown collectionID. The outer catch then wraps this
                // exception into SccmException as its inner exception.
                try
                {
                    collectionObject = connection.GetInstance(String.Format("SMS_Collection.CollectionID='{0}'", collectionID));
                }
                catch (Exception)
                {
                    throw new Exception(string.Format("Unknown collectionID '{0}'", collectionID));
                }
                // Names that already have a direct device rule in this collection, checked in the
                // database by CheckCollectionRuleExists, are skipped, so repeating the call does
                // not add duplicate rules. Each check opens its own SQL connection.
                var devicesToAdd = new List<string>();
                foreach (var deviceName in deviceNames)
                    if (!CheckCollectionRuleExists(collectionID, deviceName))
                        devicesToAdd.Add(deviceName);

                // When every name already has a rule, no WMI method is called and the result is
                // true.
                if (devicesToAdd.Count > 0)
                {
                    // Resolves each remaining name to the highest ResourceID with that name.
                    // GetDeviceResourceID returns -1 when the name is not found or the lookup
                    // fails, and that value goes into the rule list unchanged.
                    var resourceIDs = new List<int>();
                    foreach (var deviceName in devicesToAdd)
                    {
                        int resourceID = GetDeviceResourceID(deviceName);
                        resourceIDs.Add(resourceID);
                    }

                    // Each rule is created as a clone of an embedded SMS_CollectionRuleDirect instance
                    IResultObject collectionRule = connection.CreateEmbeddedObjectInstance("SMS_CollectionRuleDirect");
                    var collectionRulesList = new List<IResultObject>();
                    foreach (var resourceID in resourceIDs)
                    {
                        // Setting properties on the clone leaves the template unchanged, so one
                        // template serves every resource ID in the loop. ResourceClassName
                        // SMS_R_System makes these device rules, unlike the SMS_R_User rules in
                        // AddUsersToCollection.
                        IResultObject newCollectionRule = (IResultObject)collectionRule.Clone();
                        newCollectionRule["ResourceClassName"].StringValue = "SMS_R_System";
                        newCollectionRule["ResourceID"].IntegerValue = resourceID;

                        collectionRulesList.Add(newCollectionRule);
                    }

                    // All rules go to the provider in one AddMembershipRules call. The method
                    // returns true only when its ReturnValue is 0; any other value returns false
                    // without throwing.
                    var methodParameters = new Dictionary<string, object>();
                    methodParameters.Add("collectionRules", collectionRulesList);
                    result = collectionObject.ExecuteMethod("AddMembershipRules", methodParameters)["ReturnValue"].IntegerValue == 0;
                }
                else
                    result = true;


                // The collection object is released here on the normal path, after the provider
                // call.
                if (collectionObject != null)
                    collectionObject.Dispose();

                Log.Debug("AddDevicesToCollection done");
                return result;
            }
            catch (Exception ex)
            {
                const string errorMessage = "AddDevicesToCollection failed";
                Log.Error(errorMessage, ex);
                throw new SccmException(errorMessage, ex);
            }
        }

        /// <summary>
        /// Checks if a collection with the specified ID exists. 
        /// </summary>
        /// <param name="collectionID">The collectionID of the collection to check (required).</param>
        /// <returns>Returns true if a collection with specified ID exists.</returns>
        public Boolean CheckCollectionExists(string collectionID)
        {
            // An empty or null ID is rejected before any connection, outside the try block.
            if (string.IsNullOrEmpty(collectionID))
                throw new ArgumentException("collectionID is null or empty");

            try
            {
                Log.DebugFormat("CollectionExists, collectionID='{0}'", collectionID);

                // Opening the WMI connection sits in the outer try, so a connection failure is not
                // read as a missing collection; it is wrapped into SccmException instead.
                OpenWqlConnection();

                // Any exception from GetInstance, whatever its cause, is taken as a missing
                // collection and yields false. A successful load yields true and the instance is
                // disposed at once, since only its existence matters.
                try
                {
                    using (IResultObject collectionObject = connection.GetInstance(String.Format("SMS_Collection.CollectionID='{0}'", collectionID)))
                    {
                        Log.Debug("CollectionExists done");
                        return true;
                    }
                }
                catch
                {
                    Log.DebugFormat("Collection does not exists, unknown collectionID");
                    return false;
                }
            }
            catch (Exception ex)
            {
                const string errorMessage = "CheckCollectionExists failed";
                Log.Error(errorMessage, ex);
                throw new SccmException(errorMessage, ex);
            }
        }

        /// <summary>
        /// Delete a device from SCCM.
        /// </summary>
        /// <param name="deviceName">The name of the device to delete (required).</param>
        /// <returns>Returns "true" if the device was deleted successfully.</returns>
        public Boolean DeleteDevice(string deviceName)
        {
            // Rejected before any connection is opened, outside the try block.
            if (string.IsNullOrEmpty(deviceName))
                throw new ArgumentException("deviceName is null or empty");

            try
            {
                Log.DebugFormat("DeleteDevice, deviceName='{0}'", deviceName);

                // The WMI connection is needed for the delete itself; the name lookup below uses
                // SQL.
                OpenWqlConnection();

                // Get resource ID
                int resourceID = GetDeviceResourceID(deviceName);

                // GetDeviceResourceID returns -1 both for an unknown name and for a failed SQL
                // lookup, so either case returns false without any WMI call. When several records
                // share the name, only the one with the highest ResourceID is deleted.
                if (resourceID <= 0) // Device does not exist
                {
                    Log.DebugFormat("DeleteDevice done, device not found");
                    return false;
                }

                // Get instance and delete
                using (IResultObject machineObject = connection.GetInstance(String.Format("SMS_R_System.ResourceID='{0}'", resourceID)))
                {
                    // Delete removes the system instance through the provider; if it throws, the
                    // catch wraps it into SccmException and no result is returned.
                    machineObject.Delete();
                }

                Log.DebugFormat("DeleteDevice done, resourceID='{0}'", resourceID);
                return true;
            }
            catch (Exception ex)
            {
                const string errorMessage = "DeleteDevice failed";
                Log.Error(errorMessage, ex);
                throw new SccmException(errorMessage, ex);
            }
        }

        /// <summary>
        /// Deletes devices from SCCM collection.
        /// </summary>
        /// <param name="collectionID">The ID of the collection where the devices should be added (required).</param>
        /// <param name="deviceNames">The names of the devices to delete (required, minimum 1).</param>
        /// <returns>Returns true, if the devices were deleted successfully.</returns>
        public Boolean DeleteDevicesFromCollection(string collectionID, params string[] deviceNames)
        {
            // Same validation as the add path: an empty array is valid and gives true, a null or
            // empty name rejects the whole call.
            if (string.IsNullOrEmpty(collectionID))
                throw new ArgumentException("collectionID is null or empty");
            if (deviceNames == null)
                throw new ArgumentNullException("deviceNames");
            if (deviceNames.Count(x => string.IsNullOrEmpty(x)) > 0)
                throw new ArgumentException("deviceName is null or empty");

            try
            {
                Log.Debug("DeleteDevicesFromCollection");

                bool result = false;
                OpenWqlConnection();

                IResultObject collectionObject = null;
                try
                {
                    // As in AddDevicesToCollection, any failure to load the collection is reported
                    // as an unknown collectionID and then wrapped by the outer catch.
                    collectionObject = connection.GetInstance(String.Format("SMS_Collection.CollectionID='{0}'", collectionID));
                }
                catch (Exception)
                {
                    throw new Exception(string.Format("Unknown collectionID '{0}'", collectionID));
                }
                // The reverse of the add path: only names that currently have a direct device rule
                // in the collection are kept, so names without a rule are skipped instead of
                // failing the call.
                var devicesToDelete = new List<string>();
                foreach (var deviceName in deviceNames)
                    if (CheckCollectionRuleExists(collectionID, deviceName))
                        devicesToDelete.Add(deviceName);

                // With no matching rules, no WMI method is called and the result is true.
                if (devicesToDelete.Count > 0)
                {
                    var resourceIDs = new List<int>();
                    foreach (var deviceName in devicesToDelete)
                    {
                        int resourceID = GetDeviceResourceID(deviceName);
                        resourceIDs.Add(resourceID);
                    }

                    // Each rule is created as a clone of an embedded SMS_CollectionRuleDirect instance
                    IResultObject collectionRule = connection.CreateEmbeddedObjectInstance("SMS_CollectionRuleDirect");
                    var collectionRulesList = new List<IResultObject>();
                    foreach (var resourceID in resourceIDs)
                    {
                        // DeleteMembershipRules is given fresh rule objects that name the class
                        // and ResourceID of each member, built from the same cloned template as in
                        // the add path rather than read from the collection.
                        IResultObject newCollectionRule = (IResultObject)collectionRule.Clone();
                        newCollectionRule["ResourceClassName"].StringValue = "SMS_R_System";
                        newCollectionRule["ResourceID"].IntegerValue = resourceID;

                        collectionRulesList.Add(newCollectionRule);
                    }

                    var methodParameters = new Dictionary<string, object>();
                    methodParameters.Add("collectionRules", collectionRulesList);
                    // One DeleteMembershipRules call removes all listed rules; ReturnValue 0 maps
                    // to true, anything else to false.
                    result = collectionObject.ExecuteMethod("DeleteMembershipRules", methodParameters)["ReturnValue"].IntegerValue == 0;
                }
                else
                    result = true;


                if (collectionObject != null)
                    collectionObject.Dispose();

                Log.Debug("DeleteDevicesFromCollection done");
                return result;
            }
            catch (Exception ex)
            {
                const string errorMessage = "DeleteDeviceFromCollection failed";
                Log.Error(errorMessage, ex);
                throw new SccmException(errorMessage, ex);
            }
        }

        public void Dispose()
        {
            // Public dispose: runs the managed cleanup, then suppresses the finalizer because
            // nothing is left for it to do.
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Clears OSD PXE Advertisment for the client with the specified deviceName.
        /// </summary>
        /// <param name="deviceName"></param>
        /// <returns></returns>
        public Boolean ClearPxe(string deviceName)
        {
            // A null or empty name is rejected before any connection is opened.
            if (string.IsNullOrEmpty(deviceName))
                throw new ArgumentException("deviceName is null or empty");

            try
            {
                Log.DebugFormat("ClearPxe '{0}'", deviceName);

                bool result = false;
                OpenWqlConnection();

                // The resource ID is resolved through SQL after the WMI connection is open,
                // because the provider call below needs it.
                int resourceID = GetDeviceResourceID(deviceName);
                if (resourceID <= 0)
                {
                    // Unknown names and failed lookups, which also give -1, throw here; the catch
                    // turns this into SccmException whose message includes the device name.
                    throw new Exception(string.Format("Unknown deviceName '{0}'", deviceName));
                }
                var devices = new List<int>();

                var methodParameters = new Dictionary<string, object>();
                devices.Add(resourceID);

                // ClearLastNBSAdvForMachines is called as a static method of SMS_Collection and
                // takes an array of resource IDs; the array built here always holds exactly one
                // ID.
                methodParameters.Add("ResourceIDs", devices.ToArray());
                using (IResultObject outParams = connection.ExecuteMethod("SMS_Collection", "ClearLastNBSAdvForMachines", methodParameters))
                {
                    // Success is judged from StatusCode rather than ReturnValue as in the other
                    // provider calls; 0 maps to true.
                    result = (outParams["StatusCode"].IntegerValue == 0);
                }

                Log.DebugFormat("ClearPxe '{0}' done", deviceName);
                return result;
            }
            catch (Exception ex)
            {
                var errorMessage = String.Format("ClearPxe '{0}' failed", deviceName);
                Log.Error(errorMessage, ex);
                throw new SccmException(errorMessage, ex);
            }
        }
        #region VelvenorSccm other methods

        /// <summary>
        /// Gets the meta data of the current SCCM site. 
        /// </summary>
        /// <returns>Returns the ISccmMetaData object.</returns>
        public SccmMetaData GetMetaData()
        {
            try
            {
                Log.Debug("GetMetaData");

                // The WMI connection is opened first, so the named-values dictionary shared with
                // the connection manager is read after Connect has run.
                OpenWqlConnection();

                using (var sqlConnection = new SqlConnection(sccmProxyConfig.CMConnectionString))
                {
                    // The SQL connection is opened so that DataSource, Database and ServerVersion
                    // describe the live database; ServerVersion can only be read from an open
                    // connection.
                    sqlConnection.Open();
                    // IntegratedSecurity is taken from the connection string as reported by the
                    // opened connection, parsed by SqlConnectionStringBuilder.
                    var connStringBuillder = new SqlConnectionStringBuilder(sqlConnection.ConnectionString);

                    var metaData = new SccmMetaData();
                    // Each site value is read by key and turned into text with ToString(); a key
                    // holding null makes ToString() throw, and the catch then reports GetMetaData
                    // failed.
                    metaData.ProviderLocation = namedValues["ProviderLocation"].ToString();
                    metaData.ProviderMachineName = namedValues["ProviderMachineName"].ToString();
                    metaData.Connection = namedValues["Connection"].ToString();
                    metaData.ConnectedSiteCode = namedValues["ConnectedSiteCode"].ToString();
                    metaData.ServerName = namedValues["ServerName"].ToString();
                    metaData.SiteName = namedValues["SiteName"].ToString();
                    metaData.ConnectedServerVersion = namedValues["ConnectedServerVersion"].ToString();
                    metaData.BuildNumber = namedValues["BuildNumber"].ToString();
                    metaData.SqlDataSource = sqlConnection.DataSource;
                    metaData.SqlDatabase = sqlConnection.Database;
                    metaData.SqlServerVersion = sqlConnection.ServerVersion;
                    metaData.SqlConnectionStringIntegratedSecurityEnabled = connStringBuillder.IntegratedSecurity;

                    Log.Debug("GetMetaData done");

                    return metaData;
                }
            }
            catch (Exception ex)
            {
                const string errorMessage = "GetMetaData failed";
                Log.Error(errorMessage, ex);
                throw new SccmException(errorMessage, ex);
            }
        }

        /// <summary>
        /// List SCCM collection membership items by device name.
        /// </summary>
        /// <param name="deviceName">The name of the device.</param>
        /// <returns>The list of collection membership items.</returns>
        public ICollection<CollectionItem> ListDirectCollectionMembershipItems(string deviceName)
        {
            // A null or empty name is rejected before any connection is opened.
            if (string.IsNullOrEmpty(deviceName))
                throw new ArgumentException("deviceName is null or empty");

            try
            {
                Log.DebugFormat("ListDirectCollectionMembershipItems, deviceName='{0}'", deviceName);

                // Reads only from the site database; no WMI connection is needed, so this works
                // even when the WMI host is unreachable.
                var result = new List<CollectionItem>();
                using (var sqlConnection = new SqlConnection(sccmProxyConfig.CMConnectionString))
                {
                    sqlConnection.Open();

                    // IsDirect = 1 keeps only memberships that come from direct rules. The name is
                    // compared as the database compares strings, and only the first three of the
                    // six selected columns are read below.
                    using (var command = CreateSqlCommand(
                        "SELECT c.CollectionID, c.CollectionType, c.Name, m.ResourceID, m.ResourceType, m.Name " +
                        "FROM v_FullCollectionMembership m inner join v_Collection c on m.CollectionID=c.CollectionID " +
                        "WHERE m.IsDirect = 1 and m.Name = @deviceName", sqlConnection))
                    {
                        // The device name is passed as a parameter and never formatted into the
                        // SQL text.
                        command.Parameters.Add(new SqlParameter("deviceName", deviceName));

                        using (var reader = command.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                var collectionID = reader.GetString(0);
                                var collectionTypeInt = reader.GetInt32(1);
                                // A collection type number with no CollectionType member maps to
                                // Unknown instead of failing the cast, so new type values in the
                                // database do not break the listing.
                                var collectionType = Enum.IsDefined(typeof(CollectionType), collectionTypeInt) ? (CollectionType)collectionTypeInt : CollectionType.Unknown;
                                var collectionName = reader.GetString(2);

                                var item = new CollectionItem()
                                { 
                                    CollectionID = collectionID,
                                    CollectionType = collectionType,
                                    CollectionName = collectionName
                                };
                                result.Add(item);
                            }
                        }
                    }
                }

                Log.DebugFormat("ListDirectCollectionMembershipItems done, Count='{0}'", result.Count);
                return result;
            }
            catch (Exception ex)
            {
                const string errorMessage = "ListDirectCollectionMembershipItems failed";
                Log.Error(errorMessage, ex);
                throw new SccmException(errorMessage, ex);
            }
        }

        /// <summary>
        /// Lists every member of every collection of the given type, one item per collection and
        /// member pair, read from the site database. No argument check is needed because the
        /// parameter is an enum value.
        /// </summary>
        public ICollection<CollectionMemberItem> ListCollectionMembers(CollectionType collectionType)
        {
            try
            {
                Log.DebugFormat("ListCollectionMembers, collectionType='{0}'", collectionType);
                var result = new List<CollectionMemberItem>();
                using (var sqlConnection = new SqlConnection(sccmProxyConfig.CMConnectionString))
                {
                    sqlConnection.Open();

                    // The filter compares CollectionType with the enum's integer value passed as a
                    // parameter; each returned row pairs a collection with one member resource.
                    using (var command = CreateSqlCommand(
                        "SELECT c.CollectionID, m.ResourceID, m.ResourceType, m.Name " +
                        "FROM v_FullCollectionMembership m inner join v_Collection c on m.CollectionID=c.CollectionID " +
                        "WHERE CollectionType = @collectionType", sqlConnection)) 

                    {
                        command.Parameters.Add(new SqlParameter("collectionType", (int)collectionType));

                        using (var reader = command.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                var collectionID = reader.GetString(0);
                                var resourceID = reader.GetInt32(1);
                                // The resource type column is read with GetByte, so it must arrive
                                // as a single byte. Values with no ResourceType member become
                                // ResourceType.Unknown.
                                var resourceTypeByte = reader.GetByte(2);
                                var resourceType = Enum.IsDefined(typeof(ResourceType), resourceTypeByte) ? (ResourceType)resourceTypeByte : ResourceType.Unknown;
                                var resourceName = reader.GetString(3);

                                // The item's CollectionType is the requested value, not one read
                                // back from the row, since the WHERE clause makes them equal.
                                var item = new CollectionMemberItem()
                                {
                                    CollectionID = collectionID,
                                    CollectionType = collectionType,
                                    ResourceID = resourceID,
                                    ResourceType = resourceType,
                                    ResourceName = resourceName
                                };
                                result.Add(item);
                            }
                        }
                    }
                }

                Log.DebugFormat("ListCollectionMembers done, Count='{0}'", result.Count);
                return result;
            }
            catch (Exception ex)
            {
                const string errorMessage = "ListCollectionMembers failed";
                Log.Error(errorMessage, ex);
                throw new SccmException(errorMessage, ex);
            }
        }

        /// <summary>
        /// List SCCM collections by collection type.
        /// </summary>
        /// <param name="collectionType">The type of the collections to list.</param>
        /// <returns>The list of collections.</returns>
        public ICollection<CollectionItem> ListCollections(CollectionType collectionType)
        {
            try
            {
                Log.DebugFormat("ListCollections, collectionType='{0}'", collectionType);

                var result = new List<CollectionItem>();
                using (var sqlConnection = new SqlConnection(sccmProxyConfig.CMConnectionString))
                {
                    sqlConnection.Open();

                    // Returns the ID and name of each collection of the given type. As in
                    // ListCollectionMembers, the item's CollectionType is the requested value
                    // rather than a column of the result.
                    using (var command = CreateSqlCommand(
                        "SELECT CollectionID, Name FROM v_Collection WHERE CollectionType = @collectionType", sqlConnection))
                    {
                        command.Parameters.Add(new SqlParameter("collectionType", (int)collectionType));

                        using (var reader = command.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                var collectionID = reader.GetString(0);
                                var collectionName = reader.GetString(1);

                                var item = new CollectionItem()
                                {
                                    CollectionID = collectionID,
                                    CollectionType = collectionType,
                                    CollectionName = collectionName
                                };
                                result.Add(item);
                            }
                        }
                    }
                }

                Log.DebugFormat("ListCollections done, Count='{0}'", result.Count);
                return result;
            }
            catch (Exception ex)
            {
                const string errorMessage = "ListCollections failed";
                Log.Error(errorMessage, ex);
                throw new SccmException(errorMessage, ex);
            }
        }

        /// <summary>
        /// List SCCM software deployment states of all devices in SCCM.
        /// </summary>
        /// <returns>Returns an array of software deployment states.</returns>
        public ICollection<ApplicationDeploymentStateItem> ListApplicationDeploymentStates()
        {
            try
            {
                Log.Debug("ListApplicationDeploymentStates");

                var result = new List<ApplicationDeploymentStateItem>();
                using (var sqlConnection = new SqlConnection(sccmProxyConfig.CMConnectionString))
                {
                    sqlConnection.Open();

                    // The batch unions two halves. The first takes devices with their collection
                    // memberships (ResourceType 5) and application deployments; the second takes
                    // user-collection deployments, expanded to devices through active TypeID 1
                    // user-device relations. In each half ROW_NUMBER keeps one row per assignment,
                    // machine and user, the one with the latest status time. A missing asset state
                    // becomes 4000, and available deployments in that state are dropped.
                    using (var command = CreateSqlCommand(@"--------------------------------------------------------------------------------------------------
-- Get application status information for device
--------------------------------------------------------------------------------------------------

SELECT
    t2.MachineID,
    t2.MachineName,
    t2.UserItemKey,
    t2.UserName,
    t2.AssignmentID,
    t2.ApplicationName,
    t2.ApplicationModelName,
    t2.DeploymentAction,
    t2.DeploymentIntent,
    t2.CollectionName,
    t2.CollectionID,
    t2.ApplicationEnforcementState
FROM
    (
        SELECT
            t1.MachineID,
            t1.MachineName,
            t1.UserItemKey,
            t1.UserName,
            t1.AssignmentID,
            t1.ApplicationName,
            t1.ApplicationModelName,
            t1.DeploymentAction,
            t1.DeploymentIntent,
            t1.CollectionName,
            t1.CollectionID,
            CAST(t1.ApplicationEnforcementState AS SMALLINT) AS ApplicationEnforcementState,
            t1.LastStatusTime,
            ROW_NUMBER() OVER
            (
                PARTITION BY
                    t1.AssignmentID,
                    t1.MachineID,
                    t1.UserItemKey
                ORDER BY
                    t1.LastStatusTime DESC
            ) AS OrderNo
        FROM
            (
                SELECT
                    device.ResourceID AS MachineID,
                    device.Netbios_Name0 AS MachineName,
                    NULL AS UserItemKey,
                    NULL AS UserName,
                    deplSum.AssignmentID,
                    deplSum.SoftwareName AS ApplicationName,
                    deplSum.ModelName AS ApplicationModelName,
                    deplSum.DesiredConfigType AS DeploymentAction, -- 1 = Install / 2 = Uninstall
                    deplSum.DeploymentIntent AS DeploymentIntent, -- 1 = Required / 2 = Available
                    deplSum.CollectionName AS CollectionName,
                    coll.CollectionID AS CollectionID,
                    CASE
                        WHEN ad.AppEnforcementState IS NULL THEN 4000
                        ELSE ad.AppEnforcementState
                    END AS ApplicationEnforcementState,
                    CASE
                        WHEN ISNULL(ccs.LastComplianceMessageTime, 0) > ISNULL(ccs.LastEnforcementMessageTime, 0) THEN ccs.LastComplianceMessageTime
                        ELSE ccs.LastEnforcementMessageTime
                    END AS LastStatusTime
                FROM
                    v_R_System AS device
                    LEFT JOIN
                    v_FullCollectionMembership_valid AS coll
                        ON coll.ResourceID = device.ResourceID
                    LEFT JOIN
                    fn_DeploymentSummary(0409) AS deplSum
                        ON deplSum.CollectionID = coll.CollectionID
                    LEFT JOIN
                    vAppDeploymentAssetData AS ad
                        ON ad.AssignmentID = deplSum.AssignmentID
                        AND ad.MachineID = coll.ResourceID
                    INNER JOIN
                    v_CIAssignment AS cia
                        ON cia.AssignmentID = deplSum.AssignmentID
                    LEFT JOIN
                    CI_CurrentComplianceStatus AS ccs
                        ON ccs.CI_CurrentComplianceStatusID = ad.CI_CurrentComplianceStatusID
                WHERE
                    coll.ResourceType = 5 -- Resource is a device
                    AND
                    deplSum.FeatureType = 1 -- show only application deployments
                    AND NOT
                    ( -- Exclude Available Deployments with Status Unknown
                        deplSum.DeploymentIntent = 2
                        AND
                        (
                            ad.AppEnforcementState = 4000
                            OR
                            ad.AppEnforcementState IS NULL
                        )
                    )
            ) AS t1
    ) AS t2
WHERE
    t2.OrderNo = 1

UNION ALL
--------------------------------------------------------------------------------------------------
-- Get application status information for the user device relation
--------------------------------------------------------------------------------------------------

SELECT
    t2.MachineID,
    t2.MachineName,
    t2.UserItemKey,
    t2.UserName,
    t2.AssignmentID,
    t2.ApplicationName,
    t2.ApplicationModelName,
    t2.DeploymentAction,
    t2.DeploymentIntent,
    t2.CollectionName,
    t2.CollectionID,
    t2.ApplicationEnforcementState
FROM
    (
        SELECT
            t1.MachineID,
            t1.MachineName,
            t1.UserItemKey,
            t1.UserName,
            t1.AssignmentID,
            t1.ApplicationName,
            t1.ApplicationModelName,
            t1.DeploymentAction,
            t1.DeploymentIntent,
            t1.CollectionName,
            t1.CollectionID,
            CAST(t1.ApplicationEnforcementState AS SMALLINT) AS ApplicationEnforcementState,
            t1.LastStatusTime,
            ROW_NUMBER() OVER
            (
                PARTITION BY
                    t1.AssignmentID,
                    t1.MachineID,
                    t1.UserItemKey
                ORDER BY
                    t1.LastStatusTime DESC
            ) AS OrderNo
        FROM
            (
                SELECT
                    d.ResourceID AS MachineID,
                    d.Netbios_Name0 AS MachineName,
                    usr.ResourceID AS UserItemKey,
                    usr.Unique_User_Name0 AS UserName,
                    deplSum.AssignmentID,
                    deplSum.SoftwareName AS ApplicationName,
                    deplSum.ModelName AS ApplicationModelName,
                    deplSum.DesiredConfigType AS DeploymentAction, -- 1 = Install / 2 = Uninstall
                    deplSum.DeploymentIntent AS DeploymentIntent, -- 1 = Required / 2 = Available
                    deplSum.CollectionName AS CollectionName,
                    coll.SiteID AS CollectionID,
                    CASE
                        WHEN ad.AppEnforcementState IS NULL THEN 4000
                        ELSE ad.AppEnforcementState
                    END AS ApplicationEnforcementState,
                    CASE
                        WHEN ISNULL(ccs.LastComplianceMessageTime, 0) > ISNULL(ccs.LastEnforcementMessageTime, 0) THEN ccs.LastComplianceMessageTime
                        ELSE ccs.LastEnforcementMessageTime
                    END AS LastStatusTime
                FROM
                    fn_DeploymentSummary(0409) AS deplSum
                    LEFT JOIN
                    v_CollectionExpandedUserMembers AS coll
                        ON coll.SiteID = deplSum.CollectionID
                    LEFT JOIN
                    v_R_User AS usr
                        ON usr.ResourceID = coll.UserItemKey
                    LEFT JOIN
                    UserMachineRelation AS umr
                        ON umr.UniqueUserName = usr.Unique_User_Name0
                    LEFT JOIN
                    UserMachineTypeRelation AS umtr
                        ON umtr.RelationshipResourceID = umr.RelationshipResourceID
                    LEFT JOIN
                    v_R_System AS d
                        ON d.ResourceID = umr.MachineResourceID
                    LEFT JOIN
                    vAppDeploymentAssetData AS ad
                        ON ad.AssignmentID = deplSum.AssignmentID
                        AND ad.UserName = usr.Unique_User_Name0
                        AND ad.MachineID = umr.MachineResourceID
                    INNER JOIN
                    v_CIAssignment AS cia
                        ON cia.AssignmentID = deplSum.AssignmentID
                    LEFT JOIN
                    CI_CurrentComplianceStatus AS ccs
                        ON ccs.CI_CurrentComplianceStatusID = ad.CI_CurrentComplianceStatusID
                WHERE
                    deplSum.FeatureType = 1 -- show only application deployments
                    AND NOT
                    ( -- Exclude Available Deployments with Status Unknown
                        deplSum.DeploymentIntent = 2
                        AND
                        (
                            ad.AppEnforcementState = 4000
                            OR
                            ad.AppEnforcementState IS NULL
                        )
                    )
                    AND
                    umr.RelationActive = 1
                    AND
                    umtr.TypeID = 1

            ) AS t1
    ) AS t2
WHERE
    t2.OrderNo = 1

ORDER BY
    MachineName,
    ApplicationName,
    CollectionName", sqlConnection))
                    {
                        // Only the machine name, user key and enforcement state columns become
                        // items. A NULL machine name becomes an empty string, and a NULL user key,
                        // as in every device-half row, becomes a null UserResourceID.
                        using (var reader = command.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                var deviceName = reader.IsDBNull(1) ? string.Empty : reader.GetString(1);
                                int? userResourceID = reader.IsDBNull(2) ? new int?() : reader.GetInt32(2);
                                // The query casts the state to SMALLINT, which is why it is read
                                // with GetInt16.
                                var enforcementStateInt = reader.GetInt16(11);
                                var enforcementState = EnforcementState.NoStatus;
                                // The state is bucketed by its thousands digit. Example: 2004 ->
                                // 2004 / 1000 = 2 -> 2 % 10 = 2, used only if EnforcementState
                                // defines 2. The 4000 fallback gives index 4. Values below 1000 or
                                // from 6000 up skip the mapping and stay NoStatus.
                                if (enforcementStateInt >= 1000 && enforcementStateInt < 6000)
                                {
                                    int stateIndex = (enforcementStateInt / 1000) % 10;
                                    enforcementState = Enum.IsDefined(typeof(EnforcementState), stateIndex) ? (EnforcementState)stateIndex : EnforcementState.NoStatus;
                                }
                                var item = new ApplicationDeploymentStateItem()
                                {
                                    DeviceName = deviceName,
                                    UserResourceID = userResourceID,
                                    EnforcementState = enforcementState
                                };
                                result.Add(item);
                            }
                        }
                    }
                }

                Log.DebugFormat("ListApplicationDeploymentStates done, Count='{0}'", result.Count);
                return result;
            }
            catch (Exception ex)
            {
                const string errorMessage = "ListApplicationDeploymentStates failed";
                Log.Error(errorMessage, ex);
                throw new SccmException(errorMessage, ex);
            }
        }

        /// <summary>
        /// Gets the state of a staging process.
        /// </summary>
        /// <param name="deviceName">The name of the device where the staging is being done to (required).</param>
        /// <returns>The state of the staging.</returns>
        public StagingStateItem GetStagingState(string deviceName)
        {
            // A null or empty name is rejected before any connection is opened.
            if (string.IsNullOrEmpty(deviceName))
                throw new ArgumentException("deviceName is null or empty");

            try
            {
                Log.DebugFormat("GetStagingState '{0}'", deviceName);

                // Stays null when the query returns no row, so a device with no recorded staging
                // run gives null rather than an exception.
                StagingStateItem result = null;
                using (var sqlConnection = new SqlConnection(sccmProxyConfig.CMConnectionString))
                {
                    sqlConnection.Open();

                    // The batch first resolves the name to the highest ResourceID below the fixed
                    // bound 2097152000. It then finds that device's staging starts (step 0, low 16
                    // bits of the status equal to 11140, boot image set), keeps the latest one,
                    // and within that advertisement keeps the latest message. Its status picks the
                    // state: 11143 -> 1, 11141 -> 3, anything else -> 2.
                    string queryString =
@"DECLARE @pDeviceName NVARCHAR(MAX)
SET @pDeviceName = @deviceName

--------------------------------------------------------------------------------------------------
-- Get latest device resource ID
--------------------------------------------------------------------------------------------------

DECLARE @pDeviceID INT

SELECT
    @pDeviceID = tmpDevice.DeviceID
FROM
    (
        SELECT
            device.ResourceID AS DeviceID,
            ROW_NUMBER() OVER
            (
                PARTITION BY
                    device.Netbios_Name0
                ORDER BY
                    device.ResourceID DESC
            ) AS OrderNo
        FROM
            v_R_System AS device
        WHERE
            device.ResourceID < 2097152000
            AND
            device.Netbios_Name0 = @pDeviceName
    ) AS tmpDevice
WHERE
    tmpDevice.OrderNo = 1

--------------------------------------------------------------------------------------------------
-- Get task sequence status information for advertisement with the latest execution time
--------------------------------------------------------------------------------------------------

SELECT TOP(1)
    tmpTSState.DeviceID,
    tmpTSState.DeviceName,
    tmpTSState.TaskSequenceStartTimeUTC,
    tmpTSState.ExecutionTimeUTC AS LatestMessageTimeUTC,
    CASE
        WHEN StatusMessageID = 11143 THEN 1 -- Successfully completed
        WHEN StatusMessageID = 11141 THEN 3 -- Error occured
        ELSE 2 -- Running / Not completed
    END AS TaskSequenceStatus,
    tmpTSState.TaskSequenceName,
    tmpTSState.TaskSequenceID,
    tmpTSState.CollectionID
FROM
    (
        SELECT
            tmpAdv.DeviceID,
            tmpAdv.DeviceName,
            tsp.Name AS TaskSequenceName,
            tsp.PackageID AS TaskSequenceID,
            tmpAdv.FirstMessageTimeUTC AS TaskSequenceStartTimeUTC,
            tmpAdv.CollectionID,
            tes.ExecutionTime AS ExecutionTimeUTC,
            tes.Step AS StepNo,
            tes.LastStatus & 0xFFFF AS StatusMessageID,
            ROW_NUMBER() OVER
            (
                PARTITION BY
                    tmpAdv.DeviceID
                ORDER BY
                    tes.ExecutionTime DESC
            ) AS OrderNo
        FROM
            -- Get latest advertisement and first TS step
            (
                SELECT
                    devices.ResourceID AS DeviceID,
                    devices.Netbios_Name0 AS DeviceName,
                    tes.OfferID AS AdvertisementID,
                    adv.CollectionID,
                    tes.ExecutionTime AS FirstMessageTimeUTC,
                    ROW_NUMBER() OVER
                    (
                        PARTITION BY
                            devices.ResourceID
                        ORDER BY
                            tes.ExecutionTime DESC
                    ) AS OrderNo
                FROM
                    v_R_System AS devices
                    INNER JOIN
                    TaskExecutionStatus AS tes
                        ON tes.ItemKey = devices.ResourceID
                    LEFT JOIN
                    v_Advertisement AS adv
                        ON adv.AdvertisementID = tes.OfferID
                    LEFT JOIN
                    v_TaskSequencePackage AS tsp
                        ON tsp.PackageID = adv.PackageID
                WHERE
                    devices.ResourceID = @pDeviceID
                    AND
                    (
                        tes.Step = 0
                        AND
                        tes.LastStatus & 0xFFFF = 11140
                    ) -- First step of task sequence
                    AND
                    tsp.BootImageID IS NOT NULL -- Staging task sequences always have a boot image assigned
            ) AS tmpAdv
            INNER JOIN
            TaskExecutionStatus AS tes
                ON tes.OfferID = tmpAdv.AdvertisementID
                AND tes.ItemKey = tmpAdv.DeviceID
            LEFT JOIN
            OfferStatusInfo AS info
                ON tes.LastStatus = info.MessageID
            LEFT JOIN
            v_Advertisement AS adv
                ON adv.AdvertisementID = tes.OfferID
            LEFT JOIN
            v_TaskSequencePackage AS tsp
                ON tsp.PackageID = adv.PackageID
        WHERE
            tmpAdv.OrderNo = 1
    ) AS tmpTSState
WHERE
    tmpTSState.OrderNo = 1
OPTION(RECOMPILE)";

                    // OPTION(RECOMPILE) in the batch makes SQL Server compile a fresh plan for
                    // each execution, using the actual device name.
                    using (var command = CreateSqlCommand(queryString, sqlConnection))
                    {
                        command.Parameters.Add(new SqlParameter("deviceName", deviceName));

                        using (var reader = command.ExecuteReader())
                        {
                            // Only the first row is read; TOP(1) in the query makes it the only
                            // one. Columns 0 to 6 are read without NULL checks, so a NULL there
                            // throws and is reported as GetStagingState failed; only CollectionID
                            // may be NULL.
                            if (reader.Read() == true)
                            {
                                // TaskSequenceState is a plain cast of the 1, 2 or 3 produced by
                                // the CASE in the query, with no Enum.IsDefined check.
                                result = new StagingStateItem()
                                {
                                    DeviceResourceID = reader.GetInt32(0),
                                    DeviceName = reader.GetString(1),
                                    TaskSequenceStartTime = reader.GetDateTime(2),
                                    LatestMessageTime = reader.GetDateTime(3),
                                    TaskSequenceState = (TaskSequenceState)reader.GetInt32(4),
                                    TaskSequenceName = reader.GetString(5),
                                    TaskSequenceID = reader.GetString(6),
                                    CollectionID = !reader.IsDBNull(7) ? reader.GetString(7) : null
                                };
                            }
                        }
                    }
                }

                Log.DebugFormat("GetStagingState '{0}' done", deviceName);
                return result;
            }
            catch (Exception ex)
            {
                var errorMessage = String.Format("GetStagingState '{0}' failed", deviceName);
                Log.Error(errorMessage, ex);
                throw new SccmException(errorMessage, ex);
            }
        }

        /// <summary>
        /// Lists the sequence steps of a staging process.
        /// </summary>
        /// <param name="deviceName">The name of the device where the staging is being done to (required).</param>
        /// <param name="collectionID">The ID of the staging sequences collection (required).</param>
        /// <param name="readyToStageTime">The time, when the device was marked for a staging process, as UTC time.</param>
        /// <returns>The list of sequence steps of a task sequence including their latest state.</returns>
        public ICollection<StagingSequenceStepItem> ListStagingSequenceSteps(string deviceName, string collectionID, DateTime readyToStageTime)
        {
            // Both the device name and the collection ID are required; the time has no check
            // because a DateTime cannot be null.
            if (string.IsNullOrEmpty(deviceName))
                throw new ArgumentException("deviceName is null or empty");
            if (string.IsNullOrEmpty(collectionID))
                throw new ArgumentException("collectionID is null or empty");

            try
            {
                // The time is sent as text in the layout yyyy-MM-ddTHH:mm:ss.fff, and the batch
                // assigns it to a DATETIME variable. InvariantCulture keeps that text the same
                // whatever the current thread culture, and the same text appears in the log line.
                string readyToStageTimeText = readyToStageTime.ToString("yyyy-MM-dd'T'HH:mm:ss.fff", CultureInfo.InvariantCulture);
                Log.DebugFormat("ListStagingSequenceSteps, deviceName='{0}' collectionID='{1}' readyToStageTime='{2}'", deviceName, collectionID, readyToStageTimeText);

                var result = new List<StagingSequenceStepItem>();
                using (var sqlConnection = new SqlConnection(sccmProxyConfig.CMConnectionString))
                {
                    sqlConnection.Open();

                    // The batch resolves the device ID, picks the latest staging start for that
                    // device in the given collection that began after readyToStageTime, then lists
                    // each message of that advertisement from that start on, oldest first. Step
                    // state: listed error IDs -> 3, 11125 or 11138 -> 2, anything else -> 1. If no
                    // start qualifies, the variables stay NULL and no row matches.
                    string queryString =
@"DECLARE @pDeviceName NVARCHAR(MAX)
DECLARE @pCollectionID NCHAR(8)
DECLARE @pReadyToStageTime DATETIME

SET @pDeviceName = @deviceName
SET @pCollectionID = @collectionID
SET @pReadyToStageTime = @readyToStageTime

--------------------------------------------------------------------------------------------------
-- Get latest device resource ID
--------------------------------------------------------------------------------------------------

DECLARE @pDeviceID INT

SELECT
    @pDeviceID = tmpDevice.DeviceID
FROM
    (
        SELECT
            device.ResourceID AS DeviceID,
            ROW_NUMBER() OVER
            (
                PARTITION BY
                    device.Netbios_Name0
                ORDER BY
                    device.ResourceID DESC
            ) AS OrderNo
        FROM
            v_R_System AS device
        WHERE
            device.ResourceID < 2097152000
            AND
            device.Netbios_Name0 = @pDeviceName
    ) AS tmpDevice
WHERE
    tmpDevice.OrderNo = 1

--------------------------------------------------------------------------------------------------
-- Get advertisement with the latest execution time
--------------------------------------------------------------------------------------------------

DECLARE @latestAdvertisementID NCHAR(8)
DECLARE @firstStepExecutionTime DATETIME

SELECT
    @latestAdvertisementID = tmpAdv.AdvertisementID,
    @firstStepExecutionTime = tmpAdv.FirstMessageTimeUTC
FROM
    (
        SELECT
            tes.OfferID AS AdvertisementID,
            tes.ExecutionTime AS FirstMessageTimeUTC,
            ROW_NUMBER() OVER
            (
                PARTITION BY
                    tes.ItemKey
                ORDER BY
                    tes.ExecutionTime DESC
            ) AS OrderNo
        FROM
            TaskExecutionStatus AS tes
            LEFT JOIN
            v_Advertisement AS adv
                ON adv.AdvertisementID = tes.OfferID
            LEFT JOIN
            v_TaskSequencePackage AS tsp
                ON tsp.PackageID = adv.PackageID
        WHERE
            tes.ItemKey = @pDeviceID
            AND
            adv.CollectionID = @pCollectionID
            AND
            tes.Step = 0
            AND
            tes.LastStatus & 0xFFFF = 11140
            AND
            tsp.BootImageID IS NOT NULL -- Staging task sequences always have a boot image assigned
            AND
            tes.ExecutionTime > @pReadyToStageTime
    ) AS tmpAdv
WHERE
    tmpAdv.OrderNo = 1

--------------------------------------------------------------------------------------------------
-- Get task sequence status information for advertisement
--------------------------------------------------------------------------------------------------

SELECT
    tes.ExecutionTime AS ExecutionTimeUTC,
    tes.Step AS StepNo,
    tes.GroupName,
    tes.ActionName,
    CASE
        WHEN tes.LastStatus & 0xFFFF IN(11141,11901,11903,11905,11907,11908,11121,11126,11129,11132,11135,11137,11139) THEN 3 -- Error
        WHEN tes.LastStatus & 0xFFFF IN(11125,11138) THEN 2 -- Warning (Error was ignored)
        ELSE 1 -- Success
    END AS StepState,
    tes.ExitCode,
    info.MessageID & 0xFFFF AS StatusMessageID,
    info.MessageName AS StatusMessage,
    tes.ActionOutput
FROM
    TaskExecutionStatus AS tes
    LEFT JOIN
    OfferStatusInfo AS info
        ON tes.LastStatus = info.MessageID
    LEFT JOIN
    v_Advertisement AS adv
        ON adv.AdvertisementID = tes.OfferID
WHERE
    tes.ItemKey = @pDeviceID
    AND
    tes.OfferID = @latestAdvertisementID
    AND
    tes.ExecutionTime >= @firstStepExecutionTime
    -- 'Run PowerShell Script' steps produce two message entries. The first of them has a LastState, which cannot be mapped to a valid MessageID,
    -- has step number 0. This is why this first message is being ignored.
    AND NOT
    (
        tes.Step = 0
        AND
        tes.LastStatus = -2147471740
        AND
        info.MessageName IS NULL
    )
ORDER BY
    tes.ExecutionTime
OPTION(RECOMPILE)";

                    using (var command = CreateSqlCommand(queryString, sqlConnection))
                    {
                        command.Parameters.Add(new SqlParameter("deviceName", deviceName));
                        command.Parameters.Add(new SqlParameter("collectionID", collectionID));
                        // readyToStageTime goes in as the formatted text, not as a DateTime
                        // parameter; the batch converts it when it assigns it to
                        // @pReadyToStageTime.
                        command.Parameters.Add(new SqlParameter("readyToStageTime", readyToStageTimeText));

                        using (var reader = command.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                // NULL message ID, message text or action output become 0 or empty
                                // strings, so the rewrite below can run on any row without NULL
                                // checks.
                                int statusMessageID = !reader.IsDBNull(6) ? reader.GetInt32(6) : 0;
                                string statusMessage = !reader.IsDBNull(7) ? reader.GetString(7) : string.Empty;
                                string actionOutput = !reader.IsDBNull(8) ? reader.GetString(8) : string.Empty;
                                // Only rows that have message text are rewritten; for the other
                                // rows the empty text is kept.
                                if (!string.IsNullOrEmpty(statusMessage))
                                {
                                    //Restore destruction in message 11902 'Task Sequence Engine failed to run {0} as user {1}'
                                    if (statusMessageID == 11902)
                                    {
                                        // For message 11902, the first 53 characters of the stored
                                        // text are kept and the action output up to the first
                                        // 'ScopeId' is appended in quotes. If the output lacks
                                        // 'ScopeId' (IndexOf returns -1) or the text is shorter
                                        // than 53 characters, Substring throws, the empty catch
                                        // swallows it and the stored text stays.
                                        try
                                        {
                                            var tmp = actionOutput.Substring(0, actionOutput.IndexOf("ScopeId", StringComparison.InvariantCultureIgnoreCase));
                                            statusMessage = statusMessage.Substring(0, 53) + "\"" + tmp + "\"";
                                        }
                                        catch
                                        {
                                        }
                                    }
                                    //Restore destruction in message 11903: 'Task Sequence Engine succeeded to run {0} as user {1}'
                                    if (statusMessageID == 11903)
                                    {
                                        // Same rebuild for message 11903 with a 65-character cut.
                                        // The same failures leave the stored text unchanged, and
                                        // the action output itself is kept in full either way.
                                        try
                                        {
                                            var tmp = actionOutput.Substring(0, actionOutput.IndexOf("ScopeId", StringComparison.InvariantCultureIgnoreCase));
                                            statusMessage = statusMessage.Substring(0, 65) + "\"" + tmp + "\"";
                                        }
                                        catch
                                        {
                                        }
                                    }
                                }

                                // Step number, state and exit code are read without NULL checks,
                                // while group and action names fall back to empty strings.
                                var item = new StagingSequenceStepItem()
                                {
                                    ExecutionTime = reader.GetDateTime(0),
                                    StepNo = reader.GetInt32(1),
                                    GroupName = !reader.IsDBNull(2) ? reader.GetString(2) : string.Empty,
                                    ActionName = !reader.IsDBNull(3) ? reader.GetString(3) : string.Empty,
                                    StepState = reader.GetInt32(4),
                                    ExitCode = reader.GetInt32(5),
                                    StatusMessageID = statusMessageID,
                                    StatusMessage = statusMessage,
                                    ActionOutput = actionOutput
                                };
                                // The exit code text comes from the localization helper with the
                                // fixed 'en-us' culture, looked up by the code's decimal text, so
                                // it does not follow any caller culture.
                                item.ExitCodeDescription = Localization.GetErrorMessage(item.ExitCode.ToString(), "en-us");
                                result.Add(item);
                            }
                        }
                    }
                }

                Log.DebugFormat("ListStagingSequenceSteps done, Count='{0}'", result.Count);
                return result;
            }
            catch (Exception ex)
            {
                const string errorMessage = "ListStagingSequenceSteps failed";
                Log.Error(errorMessage, ex);
                throw new SccmException(errorMessage, ex);
            }
        }

        /// <summary>
        /// Lists the status viewer messages for the specified device.
        /// </summary>
        /// <param name="deviceName">The name of the device (required).</param>
        /// <param name="cultureInfo">The culture info object that is used to localize the status messages.</param>
        /// <returns>The status viewer messages of the device.</returns>
        public ICollection<StatusMessageItem> ListStatusViewerMessages(string deviceName, CultureInfo cultureInfo)
        {
            // Both arguments are required; a null culture is rejected with ArgumentNullException
            // before any work is done.
            if (string.IsNullOrEmpty(deviceName))
                throw new ArgumentException("deviceName is null or empty");
            if (cultureInfo == null)
                throw new ArgumentNullException("cultureInfo");

            try
            {
                Log.Debug("ListStatusViewerMessages");
                // Delegates to the StatusViewerManager created in the constructor; this method
                // adds only validation, logging and the wrapping of failures into SccmException.
                var result = statusViewerManager.ListStatusViewerMessages(deviceName, cultureInfo);

                // Count() is the LINQ extension; on a collection it uses the Count property rather
                // than enumerating.
                Log.DebugFormat("ListStatusViewerMessages done, Count='{0}'", result.Count());
                return result;
            }
            catch (Exception ex)
            {
                const string errorMessage = "ListStatusViewerMessages failed";
                Log.Error(errorMessage, ex);
                throw new SccmException(errorMessage, ex);
            }
        }

        /// <summary>
        /// Lists all windows update entries with compliance values.
        /// </summary>
        /// <returns>A collection of windows update entries.</returns>
        public ICollection<WindowsUpdateComplianceEntry> ListWindowsUpdateComplianceEntries()
        {
            try
            {
                Log.Debug("ListWindowsUpdateComplianceEntries");

                var result = new List<WindowsUpdateComplianceEntry>();
                using (var sqlConnection = new SqlConnection(sccmProxyConfig.CMConnectionString))
                {
                    sqlConnection.Open();

                    // For each device below ResourceID 2097152000, the query counts installed
                    // updates (status 3), required ones (status 2), and the required ones targeted
                    // at the device. Global value = installed / (installed + required); company
                    // value = installed / (installed + targeted required). Example: 8 installed, 2
                    // required of which 1 targeted -> 0.8 and 8/9 ≈ 0.889. A zero denominator
                    // gives 0.
                    using (var command = CreateSqlCommand(
@"SELECT
    device.ResourceID AS DeviceResourceID,
    device.Netbios_Name0 AS DeviceName,
    CASE
        WHEN (ISNULL(List1.Installed, 0) + ISNULL(List1.RequiredNotTargededNotInstalled, 0)) = 0 THEN 0
        ELSE ((CONVERT(float, ISNULL(List1.Installed, 0)) / CONVERT(float, (ISNULL(List1.Installed, 0) + ISNULL(List1.RequiredNotTargededNotInstalled, 0)))))
    END AS 'ComplianceGlobal',
    CASE
        WHEN (ISNULL(List1.Installed, 0) + ISNULL(List1.RequiredTargededNotInstalled, 0)) = 0 THEN 0
        ELSE ((CONVERT(float, ISNULL(List1.Installed, 0)) / CONVERT(float, (ISNULL(List1.Installed, 0) + ISNULL(List1.RequiredTargededNotInstalled, 0)))))
    END AS 'ComplianceCompany'
FROM
    v_R_System AS device
    LEFT OUTER JOIN
    (
        SELECT
            css.ResourceID,
            SUM(CASE WHEN css.Status = 3 THEN 1 ELSE NULL END) AS 'Installed',
            SUM(CASE WHEN ctm.ResourceID IS NOT NULL AND css.Status = 2 THEN 1 ELSE NULL END) AS 'RequiredTargededNotInstalled',
            SUM(CASE WHEN css.Status = 2 THEN 1 ELSE NULL END) AS 'RequiredNotTargededNotInstalled'
        FROM
            v_UpdateComplianceStatus AS css
            INNER JOIN
            dbo.fn_UpdateInfo(1033) AS ui
                ON ui.CI_ID = css.CI_ID
            INNER JOIN
            dbo.fn_CICategoryInfo_All(1033) AS vnd
                ON vnd.CI_ID = ui.CI_ID AND vnd.CategoryTypeName = 'Company'
            INNER JOIN
            dbo.fn_CICategoryInfo_All(1033) AS cls
                ON cls.CI_ID = ui.CI_ID AND cls.CategoryTypeName = 'UpdateClassification'
            LEFT OUTER JOIN
            v_CITargetedMachines AS ctm
                ON ctm.CI_ID = css.CI_ID AND ctm.ResourceID = css.ResourceID
            GROUP BY
                css.ResourceID
    ) AS List1
        ON List1.ResourceID = device.ResourceID
    WHERE
        device.ResourceID < 2097152000", sqlConnection))
                    {
                        using (var reader = command.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                // All four columns are read without NULL checks. The CASE
                                // expressions always give a number, because ISNULL turns missing
                                // counts into 0 for devices with no status rows at all.
                                var deviceResourceID = reader.GetInt32(0);
                                var deviceName = reader.GetString(1);
                                var complianceValueGlobal = reader.GetDouble(2);
                                var complianceValueCompany = reader.GetDouble(3);

                                var item = new WindowsUpdateComplianceEntry()
                                {
                                    DeviceResourceID = deviceResourceID,
                                    DeviceName = deviceName,
                                    ComplianceValueGlobal = complianceValueGlobal,
                                    ComplianceValueCompany = complianceValueCompany
                                };
                                result.Add(item);
                            }
                        }
                    }
                }

                Log.DebugFormat("ListWindowsUpdateComplianceEntries done, Count='{0}'", result.Count);
                return result;
            }
            catch (Exception ex)
            {
                const string errorMessage = "ListWindowsUpdateComplianceEntries failed";
                Log.Error(errorMessage, ex);
                throw new SccmException(errorMessage, ex);
            }
        }

        /// <summary>
        /// Gets the windows update scan entry that is related to the given device name.
        /// </summary>
        /// <param name="deviceName">The name of the device that should be queried (required).</param>
        /// <returns>The windows update scan entry that matches the given device name.</returns>
        public WindowsUpdateScanEntry GetWindowsUpdateScanEntry(string deviceName)
        {
            // A null or empty name is rejected before any connection is opened.
            if (string.IsNullOrEmpty(deviceName))
                throw new ArgumentException("deviceName is null or empty");

            try
            {
                Log.Debug("GetWindowsUpdateScanEntry");

                // Null when the device has no scan status row, and also when the name resolves to
                // no device, since the batch's device ID then stays NULL and matches nothing.
                WindowsUpdateScanEntry result = null;
                using (var sqlConnection = new SqlConnection(sccmProxyConfig.CMConnectionString))
                {
                    sqlConnection.Open();

                    // The scan state is folded in SQL: 1 or 3 -> 1 (success), 5 -> 2 (error),
                    // anything else -> 3 (unknown). The message ID is cut to its low 16 bits
                    // before it is joined to the message names.
                    string queryString = @"DECLARE @pDeviceName NVARCHAR(MAX)
SET @pDeviceName = @deviceName

--------------------------------------------------------------------------------------------------
-- Get latest device resource ID
--------------------------------------------------------------------------------------------------

DECLARE @pDeviceID INT

SELECT
    @pDeviceID = tmpDevice.DeviceID
FROM
    (
        SELECT
            device.ResourceID AS DeviceID,
            ROW_NUMBER() OVER
            (
                PARTITION BY
                    device.Netbios_Name0
                ORDER BY
                    device.ResourceID DESC
            ) AS OrderNo
        FROM
            v_R_System AS device
        WHERE
            device.ResourceID < 2097152000
            AND
            device.Netbios_Name0 = @pDeviceName
    ) AS tmpDevice
WHERE
    tmpDevice.OrderNo = 1

--------------------------------------------------------------------------------------------------
-- Get WSUS scan status for device
--------------------------------------------------------------------------------------------------

SELECT
    uss.LastScanTime AS LastScanTimeUTC,
    CASE
        WHEN uss.LastScanState IN (1,3) THEN 1 -- Success
        WHEN uss.LastScanState = 5 THEN 2 -- Error
        ELSE 3 -- Unknown
    END AS LastScanState,
    uss.LastStatusMessageID & 0xFFFF AS LastStatusMessageID,
    asi.MessageName AS LastStatusMessageName,
    uss.LastWUAVersion,
    uss.LastScanPackageLocation,
    uss.LastScanPackageVersion
FROM
    v_UpdateScanStatus AS uss
    LEFT JOIN
    v_AdvertisementStatusInformation AS asi
        ON asi.MessageID = uss.LastStatusMessageID & 0xFFFF
WHERE
    uss.ResourceID = @pDeviceID
OPTION(RECOMPILE)";

                    using (var command = CreateSqlCommand(queryString, sqlConnection))
                    {
                        command.Parameters.Add(new SqlParameter("deviceName", deviceName));

                        using (var reader = command.ExecuteReader())
                        {
                            if (reader.Read() == true)
                            {
                                // A NULL state, or a value without an enum member, becomes
                                // Unknown.
                                int lastScanState = !reader.IsDBNull(1) ? reader.GetInt32(1) : (int)WindowsUpdateScanState.Unknown;
                                // DateTime.MinValue stands for 'no scan time recorded'; the other
                                // optional columns become null strings or null integers instead of
                                // throwing.
                                result = new WindowsUpdateScanEntry()
                                {
                                    LastScanTime = !reader.IsDBNull(0) ? reader.GetDateTime(0) : DateTime.MinValue,
                                    LastScanState = Enum.IsDefined(typeof(WindowsUpdateScanState), lastScanState) ? (WindowsUpdateScanState)lastScanState : WindowsUpdateScanState.Unknown,
                                    LastStatusMessageID = !reader.IsDBNull(2) ? new Int32?(reader.GetInt32(2)) : new Int32?(),
                                    LastStatusMessageName = !reader.IsDBNull(3) ? reader.GetString(3) : null,
                                    LastWuaVersion = !reader.IsDBNull(4) ? reader.GetString(4) : null,
                                    LastScanPackageLocation = !reader.IsDBNull(5) ? reader.GetString(5) : null,
                                    LastScanPackageVersion = !reader.IsDBNull(6) ? new Int32?(reader.GetInt32(6)) : new Int32?()
                                };
                            }
                        }
                    }
                }

                Log.Debug("GetWindowsUpdateScanEntry done");
                return result;
            }
            catch (Exception ex)
            {
                const string errorMessage = "GetWindowsUpdateScanEntry failed";
                Log.Error(errorMessage, ex);
                throw new SccmException(errorMessage, ex);
            }
        }

        /// <summary>
        /// Lists all installed sccm windows updates of the specified device.
        /// </summary>
        /// <param name="deviceName">The name of the device (required).</param>
        /// <returns>A collection of windows update data entries.</returns>
        public ICollection<WindowsUpdateDataEntry> ListInstalledWindowsUpdateDataEntries(string deviceName)
        {
            // A null or empty name is rejected before any connection is opened.
            if (string.IsNullOrEmpty(deviceName))
                throw new ArgumentException("deviceName is null or empty");

            try
            {
                Log.Debug("ListInstalledWindowsUpdateDataEntries");

                var result = new List<WindowsUpdateDataEntry>();
                using (var sqlConnection = new SqlConnection(sccmProxyConfig.CMConnectionString))
                {
                    sqlConnection.Open();

                    // After resolving the device ID, the batch builds a table that links each
                    // latest update group to the model names it references (AuthoringScopeId + '/'
                    // + LogicalName from the group's XML digest). The device's installed updates
                    // (status 3, CI type 1 or 8) are joined to it by model name, so an update in
                    // no group gets a NULL group name and one in several groups appears once per
                    // group.
                    string queryString = @"DECLARE @pDeviceName NVARCHAR(MAX)
SET @pDeviceName = @deviceName

--------------------------------------------------------------------------------------------------
-- Get latest device resource ID
--------------------------------------------------------------------------------------------------

DECLARE @pDeviceID INT

SELECT
    @pDeviceID = tmpDevice.DeviceID
FROM
    (
        SELECT
            device.ResourceID AS DeviceID,
            ROW_NUMBER() OVER
            (
                PARTITION BY
                    device.Netbios_Name0
                ORDER BY
                    device.ResourceID DESC
            ) AS OrderNo
        FROM
            v_R_System AS device
        WHERE
            device.ResourceID < 2097152000
            AND
            device.Netbios_Name0 = @pDeviceName
    ) AS tmpDevice
WHERE
    tmpDevice.OrderNo = 1

--------------------------------------------------------------------------------------------------
-- Get updates to update group relations into temporary table
--------------------------------------------------------------------------------------------------

DECLARE @updatesInUpdateGroups TABLE
(
    UpdateGroupCI_ID INT,
    UpdateGroupName NVARCHAR(MAX),
    ModelName NVARCHAR(MAX)
)

;WITH XMLNAMESPACES(N'http://schemas.microsoft.com/SystemsCenterConfigurationManager/2009/07/10/DesiredConfiguration' as app)
INSERT INTO @updatesInUpdateGroups
    SELECT
        ci.CI_ID,
        ci.Title,
        pkgDigest.SoftwareUpdate.value('@AuthoringScopeId','NVARCHAR(MAX)') + '/' + pkgDigest.SoftwareUpdate.value('@LogicalName','NVARCHAR(MAX)') AS ModelName
    FROM
        fn_UpdateInfo(1033) AS ci
    CROSS APPLY
        SDMPackageDigest.nodes('/app:DesiredConfigurationDigest/app:AuthorizationList/app:Updates/app:SoftwareUpdateReference') AS pkgDigest(SoftwareUpdate)
    WHERE
        ci.CIType_ID = 9 -- Software Update Group
        AND
        ci.IsLatest = 1

--------------------------------------------------------------------------------------------------
-- Get updates status for device
--------------------------------------------------------------------------------------------------

SELECT
    ui.CI_ID,
    uug.UpdateGroupName,
    uv.CategoryInstanceName AS Vendor,
    ui.Title AS Name,
    ui.ArticleID,
    ui.BulletinID,
    ui.Description,
    ui.InfoURL,
    uc.CategoryInstanceName AS ClassificationName,
    ui.Severity,
    ui.DateRevised AS DateReleasedOrRevisedUTC,
    CASE
        WHEN ISNULL(ucs.LastStatusCheckTime, 0) > ISNULL(ucs.LastEnforcementMessageTime, 0) THEN ucs.LastStatusCheckTime
        ELSE ucs.LastEnforcementMessageTime
    END AS LastStatusTimeUTC,
    ucs.LastErrorCode,
    1000 AS UpdateState, -- Installed
    CASE
        WHEN tm.CI_ID IS NULL THEN 0
        ELSE 1
    END AS IsDeployed
FROM
    v_UpdateComplianceStatus AS ucs
    INNER JOIN
    fn_UpdateInfo(1033) AS ui
        on ui.CI_ID = ucs.CI_ID
    LEFT JOIN
    fn_CICategoryInfo_All(1033) AS uv
        ON uv.CI_ID = ucs.CI_ID
        AND uv.CategoryTypeName = 'Company'
    LEFT JOIN
    fn_CICategoryInfo_All(1033) AS uc
        ON uc.CI_ID = ucs.CI_ID
        AND uc.CategoryTypeName = 'UpdateClassification'
    LEFT JOIN
    v_CITargetedMachines AS tm
        ON tm.CI_ID = ucs.CI_ID
        AND tm.ResourceID = ucs.ResourceID
    LEFT JOIN
    @updatesInUpdateGroups AS uug
        ON uug.ModelName = ui.ModelName
WHERE
    ucs.ResourceID = @pDeviceID
    AND
    (
        ui.CIType_ID = 8 -- UpdateBundle
        OR
        ui.CIType_ID = 1 -- Update
    )
    AND
    ucs.Status = 3 -- Installed
ORDER BY
    UpdateGroupName,
    uv.CategoryInstanceName, -- Vendor
    ui.Title
OPTION(RECOMPILE)";

                    using (var command = CreateSqlCommand(queryString, sqlConnection))
                    {
                        command.Parameters.Add(new SqlParameter("deviceName", deviceName));

                        using (var reader = command.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                // The classification text is matched to the enum after removing
                                // spaces; text that parses to no member becomes Unknown.
                                var classification = CreateWindowsUpdateDataClassification(reader.GetString(8));
                                // Severity and state numbers map through Enum.IsDefined, so
                                // numbers with no member become Unknown instead of an undefined
                                // enum value.
                                int severityInt = reader.GetInt32(9);
                                WindowsUpdateDataSeverity severity = Enum.IsDefined(typeof(WindowsUpdateDataSeverity), severityInt) ? (WindowsUpdateDataSeverity)severityInt : WindowsUpdateDataSeverity.Unknown;
                                var enforcementStateInt = reader.GetInt32(13);
                                var enforcementState = Enum.IsDefined(typeof(WindowsUpdateDataState), enforcementStateInt) ? (WindowsUpdateDataState)enforcementStateInt : WindowsUpdateDataState.Unknown;

                                // Installed is fixed true for this query, and Deployed is true
                                // when the IsDeployed column is 1, which the query sets when the
                                // update is targeted at the device. Columns read with plain
                                // GetString or GetDateTime must not be NULL, or the whole call
                                // fails.
                                var item = new WindowsUpdateDataEntry()
                                {
                                    ConfigurationItemID = reader.GetInt32(0),
                                    GroupName = !reader.IsDBNull(1) ? reader.GetString(1) : null,
                                    Name = reader.GetString(3),
                                    Vendor = reader.GetString(2),
                                    ArticleID = reader.GetString(4),
                                    BulletinID = reader.GetString(5),
                                    Description = reader.GetString(6),
                                    InfoUrl = reader.GetString(7),
                                    Classification = classification,
                                    Severity = severity,
                                    DateReleasedOrRevised = reader.GetDateTime(10),
                                    LastStatusCheckTime = reader.GetDateTime(11),
                                    LastErrorCode = !reader.IsDBNull(12) ? new Int32?(reader.GetInt32(12)) : new Int32?(),
                                    State = enforcementState,
                                    Deployed = reader.GetInt32(14) == 1,
                                    Installed = true
                                };

                                result.Add(item);
                            }
                        }
                    }
                }

                Log.DebugFormat("ListInstalledWindowsUpdateDataEntries done, Count='{0}'", result.Count());
                return result;
            }
            catch (Exception ex)
            {
                const string errorMessage = "ListInstalledWindowsUpdateDataEntries failed";
                Log.Error(errorMessage, ex);
                throw new SccmException(errorMessage, ex);
            }
        }

        /// <summary>
        /// Lists the all uninstalled and not deployed sccm windows updates of the specified device.
        /// </summary>
        /// <param name="deviceName">The name of the device (required).</param>
        /// <returns>A collection of windows update data entries.</returns>
        public ICollection<WindowsUpdateDataEntry> ListUninstalledNotDeployedWindowsUpdateDataEntries(string deviceName)
        {
            // A null or empty name is rejected before any connection is opened.
            if (string.IsNullOrEmpty(deviceName))
                throw new ArgumentException("deviceName is null or empty");

            try
            {
                Log.Debug("ListUninstalledNotDeployedWindowsUpdateDataEntries");

                var result = new List<WindowsUpdateDataEntry>();
                using (var sqlConnection = new SqlConnection(sccmProxyConfig.CMConnectionString))
                {
                    sqlConnection.Open();

                    // Same prologue and group table as the installed list. The final query keeps
                    // the device's updates that are not installed (status other than 3), not
                    // targeted (no targeting row), not expired and not superseded, and it only
                    // uses the latest CI revision. UpdateState is the constant 4000, marked
                    // Unknown in the query.
                    string queryString = @"DECLARE @pDeviceName NVARCHAR(MAX)
SET @pDeviceName = @deviceName

--------------------------------------------------------------------------------------------------
-- Get latest device resource ID
--------------------------------------------------------------------------------------------------

DECLARE @pDeviceID INT

SELECT
    @pDeviceID = tmpDevice.DeviceID
FROM
    (
        SELECT
            device.ResourceID AS DeviceID,
            ROW_NUMBER() OVER
            (
                PARTITION BY
                    device.Netbios_Name0
                ORDER BY
                    device.ResourceID DESC
            ) AS OrderNo
        FROM
            v_R_System AS device
        WHERE
            device.ResourceID < 2097152000
            AND
            device.Netbios_Name0 = @pDeviceName
    ) AS tmpDevice
WHERE
    tmpDevice.OrderNo = 1

--------------------------------------------------------------------------------------------------
-- Get updates to update group relations into temporary table
--------------------------------------------------------------------------------------------------

DECLARE @updatesInUpdateGroups TABLE
(
    UpdateGroupCI_ID INT,
    UpdateGroupName NVARCHAR(MAX),
    ModelName NVARCHAR(MAX)
)

;WITH XMLNAMESPACES(N'http://schemas.microsoft.com/SystemsCenterConfigurationManager/2009/07/10/DesiredConfiguration' as app)
INSERT INTO @updatesInUpdateGroups
    SELECT
        ci.CI_ID,
        ci.Title,
        pkgDigest.SoftwareUpdate.value('@AuthoringScopeId','NVARCHAR(MAX)') + '/' + pkgDigest.SoftwareUpdate.value('@LogicalName','NVARCHAR(MAX)') AS ModelName
    FROM
        fn_UpdateInfo(1033) AS ci
    CROSS APPLY
        SDMPackageDigest.nodes('/app:DesiredConfigurationDigest/app:AuthorizationList/app:Updates/app:SoftwareUpdateReference') AS pkgDigest(SoftwareUpdate)
    WHERE
        ci.CIType_ID = 9 -- Software Update Group
        AND
        ci.IsLatest = 1

--------------------------------------------------------------------------------------------------
-- Get updates status for device
--------------------------------------------------------------------------------------------------

SELECT
    ui.CI_ID,
    uug.UpdateGroupName,
    uv.CategoryInstanceName AS Vendor,
    ui.Title AS Name,
    ui.ArticleID,
    ui.BulletinID,
    ui.Description,
    ui.InfoURL,
    uc.CategoryInstanceName AS ClassificationName,
    ui.Severity,
    ui.DateRevised AS DateReleasedOrRevisedUTC,
    CASE
        WHEN ISNULL(ucs.LastStatusCheckTime, 0) > ISNULL(ucs.LastEnforcementMessageTime, 0) THEN ucs.LastStatusCheckTime
        ELSE ucs.LastEnforcementMessageTime
    END AS LastStatusTimeUTC,
    ucs.LastErrorCode,
    4000 AS UpdateState -- Unknown
FROM
    v_UpdateComplianceStatus AS ucs
    INNER JOIN
    fn_UpdateInfo(1033) AS ui
        ON ui.CI_ID = ucs.CI_ID
        AND ui.IsLatest = 1
    LEFT JOIN
    fn_CICategoryInfo_All(1033) AS uv
        ON uv.CI_ID = ucs.CI_ID
        AND uv.CategoryTypeName = 'Company'
    LEFT JOIN
    fn_CICategoryInfo_All(1033) AS uc
        ON uc.CI_ID = ucs.CI_ID
        AND uc.CategoryTypeName = 'UpdateClassification'
    LEFT JOIN
    v_CITargetedMachines AS tm
        ON tm.CI_ID = ucs.CI_ID
        AND tm.ResourceID = ucs.ResourceID
    LEFT JOIN
    @updatesInUpdateGroups AS uug
        ON uug.ModelName = ui.ModelName
WHERE
    ucs.ResourceID = @pDeviceID
    AND
    (
        ui.CIType_ID = 8 -- UpdateBundle
        OR
        ui.CIType_ID = 1 -- Update
    )
    AND
    tm.CI_ID IS NULL -- Not targeted
    AND
    ucs.Status != 3 -- Not installed
    AND
    ui.IsExpired = 0 -- Not expired
    AND
    ui.IsSuperseded = 0 -- Not superseded
ORDER BY
    UpdateGroupName,
    uv.CategoryInstanceName, -- Vendor
    ui.Title
OPTION(RECOMPILE)";

                    using (var command = CreateSqlCommand(queryString, sqlConnection))
                    {
                        command.Parameters.Add(new SqlParameter("deviceName", deviceName));

                        using (var reader = command.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                var classification = CreateWindowsUpdateDataClassification(reader.GetString(8));
                                int severityInt = reader.GetInt32(9);
                                WindowsUpdateDataSeverity severity = Enum.IsDefined(typeof(WindowsUpdateDataSeverity), severityInt) ? (WindowsUpdateDataSeverity)severityInt : WindowsUpdateDataSeverity.Unknown;
                                var enforcementStateInt = reader.GetInt32(13);
                                var enforcementState = Enum.IsDefined(typeof(WindowsUpdateDataState), enforcementStateInt) ? (WindowsUpdateDataState)enforcementStateInt : WindowsUpdateDataState.Unknown;

                                // Same column layout as the installed list, with column 13 holding
                                // the constant state. This query has no IsDeployed column, so
                                // Deployed and Installed are both fixed false.
                                var item = new WindowsUpdateDataEntry()
                                {
                                    ConfigurationItemID = reader.GetInt32(0),
                                    GroupName = !reader.IsDBNull(1) ? reader.GetString(1) : null,
                                    Name = reader.GetString(3),
                                    Vendor = reader.GetString(2),
                                    ArticleID = reader.GetString(4),
                                    BulletinID = reader.GetString(5),
                                    Description = reader.GetString(6),
                                    InfoUrl = reader.GetString(7),
                                    Classification = classification,
                                    Severity = severity,
                                    DateReleasedOrRevised = reader.GetDateTime(10),
                                    LastStatusCheckTime = reader.GetDateTime(11),
                                    LastErrorCode = !reader.IsDBNull(12) ? new Int32?(reader.GetInt32(12)) : new Int32?(),
                                    State = enforcementState,
                                    Deployed = false,
                                    Installed = false
                                };

                                result.Add(item);
                            }
                        }
                    }
                }

                Log.DebugFormat("ListUninstalledNotDeployedWindowsUpdateDataEntries done, Count='{0}'", result.Count());
                return result;
            }
            catch (Exception ex)
            {
                const string errorMessage = "ListUninstalledNotDeployedWindowsUpdateDataEntries failed";
                Log.Error(errorMessage, ex);
                throw new SccmException(errorMessage, ex);
            }
        }

        /// <summary>
        /// Lists the all uninstalled and deployed sccm windows updates of the specified device.
        /// </summary>
        /// <param name="deviceName">The name of the device (required).</param>
        /// <returns>A collection of windows update data entries.</returns>
        public ICollection<WindowsUpdateDataEntry> ListUninstalledDeployedWindowsUpdateDataEntries(string deviceName)
        {
            // A null or empty name is rejected before any connection is opened.
            if (string.IsNullOrEmpty(deviceName))
                throw new ArgumentException("deviceName is null or empty");

            try
            {
                Log.Debug("ListUninstalledDeployedWindowsUpdateDataEntries");

                var result = new List<WindowsUpdateDataEntry>();
                using (var sqlConnection = new SqlConnection(sccmProxyConfig.CMConnectionString))
                {
                    sqlConnection.Open();

                    // Keeps targeted updates (INNER JOIN to the targeting view) that are not
                    // installed, expired or superseded. The state column turns the last
                    // enforcement message ID into a state number as listed in the query, for
                    // example 8 -> 2000, 11 -> 5001 and 14 -> 5002, with any unlisted ID -> 4000.
                    string queryString = @"DECLARE @pDeviceName NVARCHAR(MAX)
SET @pDeviceName = @deviceName

--------------------------------------------------------------------------------------------------
-- Get latest device resource ID
--------------------------------------------------------------------------------------------------

DECLARE @pDeviceID INT

SELECT
    @pDeviceID = tmpDevice.DeviceID
FROM
    (
        SELECT
            device.ResourceID AS DeviceID,
            ROW_NUMBER() OVER
            (
                PARTITION BY
                    device.Netbios_Name0
                ORDER BY
                    device.ResourceID DESC
            ) AS OrderNo
        FROM
            v_R_System AS device
        WHERE
            device.ResourceID < 2097152000
            AND
            device.Netbios_Name0 = @pDeviceName
    ) AS tmpDevice
WHERE
    tmpDevice.OrderNo = 1

--------------------------------------------------------------------------------------------------
-- Get updates to update group relations into temporary table
--------------------------------------------------------------------------------------------------

DECLARE @updatesInUpdateGroups TABLE
(
    UpdateGroupCI_ID INT,
    UpdateGroupName NVARCHAR(MAX),
    ModelName NVARCHAR(MAX)
)

;WITH XMLNAMESPACES(N'http://schemas.microsoft.com/SystemsCenterConfigurationManager/2009/07/10/DesiredConfiguration' as app)
INSERT INTO @updatesInUpdateGroups
    SELECT
        ci.CI_ID,
        ci.Title,
        pkgDigest.SoftwareUpdate.value('@AuthoringScopeId','NVARCHAR(MAX)') + '/' + pkgDigest.SoftwareUpdate.value('@LogicalName','NVARCHAR(MAX)') AS ModelName
    FROM
        fn_UpdateInfo(1033) AS ci
    CROSS APPLY
        SDMPackageDigest.nodes('/app:DesiredConfigurationDigest/app:AuthorizationList/app:Updates/app:SoftwareUpdateReference') AS pkgDigest(SoftwareUpdate)
    WHERE
        ci.CIType_ID = 9 -- Software Update Group
        AND
        ci.IsLatest = 1

--------------------------------------------------------------------------------------------------
-- Get updates status for device
--------------------------------------------------------------------------------------------------

SELECT
    ui.CI_ID,
    uug.UpdateGroupName,
    uv.CategoryInstanceName AS Vendor,
    ui.Title AS Name,
    ui.ArticleID,
    ui.BulletinID,
    ui.Description,
    ui.InfoURL,
    uc.CategoryInstanceName AS ClassificationName,
    ui.Severity,
    ui.DateRevised AS DateReleasedOrRevisedUTC,
    CASE
        WHEN ISNULL(ucs.LastStatusCheckTime, 0) > ISNULL(ucs.LastEnforcementMessageTime, 0) THEN ucs.LastStatusCheckTime
        ELSE ucs.LastEnforcementMessageTime
    END AS LastStatusTimeUTC,
    ucs.LastErrorCode,
    CASE
        WHEN ucs.Status = 3 THEN 1000 -- Update installed
        WHEN ucs.LastEnforcementMessageID = 1 THEN 2006 -- Enforcement started
        WHEN ucs.LastEnforcementMessageID = 2 THEN 2001 -- Enforcement waiting for content
        WHEN ucs.LastEnforcementMessageID = 3 THEN 2002 -- Waiting for another installation to complete
        WHEN ucs.LastEnforcementMessageID = 4 THEN 2003 -- Waiting for maintenance window before installing
        WHEN ucs.LastEnforcementMessageID = 5 THEN 2004 -- Restart required before installing
        WHEN ucs.LastEnforcementMessageID = 6 THEN 5000 -- General failure
        WHEN ucs.LastEnforcementMessageID = 7 THEN 2005 -- Pending installation
        WHEN ucs.LastEnforcementMessageID = 8 THEN 2000 -- Installing update
        WHEN ucs.LastEnforcementMessageID = 9 THEN 2007 -- Pending system restart
        WHEN ucs.LastEnforcementMessageID = 11 THEN 5001 -- Failed to install update
        WHEN ucs.LastEnforcementMessageID = 12 THEN 2008 -- Downloading update
        WHEN ucs.LastEnforcementMessageID = 13 THEN 2009 -- Downloaded update
        WHEN ucs.LastEnforcementMessageID = 14 THEN 5002 -- Failed to download update
        ELSE 4000 -- Unknown
    END AS UpdateState
FROM
    v_UpdateComplianceStatus AS ucs
    INNER JOIN
    fn_UpdateInfo(1033) AS ui
        ON ui.CI_ID = ucs.CI_ID
        AND ui.IsLatest = 1
    LEFT JOIN
    fn_CICategoryInfo_All(1033) AS uv
        ON uv.CI_ID = ucs.CI_ID
        AND uv.CategoryTypeName = 'Company'
    LEFT JOIN
    fn_CICategoryInfo_All(1033) AS uc
        ON uc.CI_ID = ucs.CI_ID
        AND uc.CategoryTypeName = 'UpdateClassification'
    INNER JOIN -- Targeted
    v_CITargetedMachines AS tm
        ON tm.CI_ID = ucs.CI_ID
        AND tm.ResourceID = ucs.ResourceID
    LEFT JOIN
    @updatesInUpdateGroups AS uug
        ON uug.ModelName = ui.ModelName
WHERE
    ucs.ResourceID = @pDeviceID
    AND
    (
        ui.CIType_ID = 8 -- UpdateBundle
        OR
        ui.CIType_ID = 1 -- Update
    )
    AND
    ucs.Status != 3 -- Not installed
    AND
    ui.IsExpired = 0 -- Not expired
    AND
    ui.IsSuperseded = 0 -- Not superseded
ORDER BY
    UpdateGroupName,
    uv.CategoryInstanceName, -- Vendor
    ui.Title
OPTION(RECOMPILE)";

                    using (var command = CreateSqlCommand(queryString, sqlConnection))
                    {
                        command.Parameters.Add(new SqlParameter("deviceName", deviceName));

                        using (var reader = command.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                var classification = CreateWindowsUpdateDataClassification(reader.GetString(8));
                                int severityInt = reader.GetInt32(9);
                                WindowsUpdateDataSeverity severity = Enum.IsDefined(typeof(WindowsUpdateDataSeverity), severityInt) ? (WindowsUpdateDataSeverity)severityInt : WindowsUpdateDataSeverity.Unknown;
                                var enforcementStateInt = reader.GetInt32(13);
                                var enforcementState = Enum.IsDefined(typeof(WindowsUpdateDataState), enforcementStateInt) ? (WindowsUpdateDataState)enforcementStateInt : WindowsUpdateDataState.Unknown;

                                // Deployed is fixed true and Installed fixed false here. State
                                // carries the mapped enforcement number through Enum.IsDefined, so
                                // any number the enum does not define shows as Unknown.
                                var item = new WindowsUpdateDataEntry()
                                {
                                    ConfigurationItemID = reader.GetInt32(0),
                                    GroupName = !reader.IsDBNull(1) ? reader.GetString(1) : null,
                                    Name = reader.GetString(3),
                                    Vendor = reader.GetString(2),
                                    ArticleID = reader.GetString(4),
                                    BulletinID = reader.GetString(5),
                                    Description = reader.GetString(6),
                                    InfoUrl = reader.GetString(7),
                                    Classification = classification,
                                    Severity = severity,
                                    DateReleasedOrRevised = reader.GetDateTime(10),
                                    LastStatusCheckTime = reader.GetDateTime(11),
                                    LastErrorCode = !reader.IsDBNull(12) ? new Int32?(reader.GetInt32(12)) : new Int32?(),
                                    State = enforcementState,
                                    Deployed = true,
                                    Installed = false
                                };

                                result.Add(item);
                            }
                        }
                    }
                }

                Log.DebugFormat("ListUninstalledDeployedWindowsUpdateDataEntries done, Count='{0}'", result.Count());
                return result;
            }
            catch (Exception ex)
            {
                const string errorMessage = "ListUninstalledDeployedWindowsUpdateDataEntries failed";
                Log.Error(errorMessage, ex);
                throw new SccmException(errorMessage, ex);
            }
        }

        /// <summary>
        /// Asks the provider to re-evaluate a collection's membership, optionally including its
        /// subcollections. It returns true when RequestRefresh reports ReturnValue 0, which only
        /// means the request was accepted; the method does not wait for the refresh to finish.
        /// </summary>
        public bool RefreshCollection(string collectionID, bool includeSubCollections = false)
        {
            if (string.IsNullOrEmpty(collectionID))
                throw new ArgumentException("collectionID is null or empty");

            try
            {
                Log.DebugFormat("RefreshCollection, collectionID='{0}', includeSubCollections='{1}'", collectionID, includeSubCollections);

                bool result = false;
                OpenWqlConnection();

                IResultObject collectionObject = null;
                try
                {
                    // As in the membership methods, any failure to load the collection is reported
                    // as an unknown collectionID and wrapped by the outer catch.
                    collectionObject = connection.GetInstance(String.Format("SMS_Collection.CollectionID='{0}'", collectionID));
                }
                catch (Exception)
                {
                    throw new Exception(string.Format("Unknown collectionID '{0}'", collectionID));
                }

                var methodParameters = new Dictionary<string, object>();
                // The flag is passed through unchanged; its default of false refreshes only the
                // named collection.
                methodParameters.Add("IncludeSubCollections", includeSubCollections);

                using (IResultObject outParams = collectionObject.ExecuteMethod("RequestRefresh", methodParameters))
                {
                    result = (outParams["ReturnValue"].IntegerValue == 0);
                }

                // The collection object is released after the method call on the success path.
                if (collectionObject != null)
                    collectionObject.Dispose();

                Log.DebugFormat("RefreshCollection initiated.");
                return result;
            }
            catch (Exception ex)
            {
                const string errorMessage = "RefreshCollection failed";
                Log.Error(errorMessage, ex);
                throw new SccmException(errorMessage, ex);
            }
        }

        /// <summary>
        /// Update a device in SCCM. 
        /// </summary>
        /// <param name="deviceName">The name of the device to update (required).</param>
        /// <returns>Returns the device resource id otherwise exception.</returns>
        public Int32 UpdateDevice(string deviceName, IEnumerable<DeviceVariableItem> deviceVariableItems, IEnumerable<string> deviceVariablesToDelete)
        {
            // A null or empty name is rejected before any connection is opened; the variable lists
            // may be null.
            if (string.IsNullOrEmpty(deviceName))
                throw new ArgumentException("deviceName is null or empty");

            try
            {
                Log.DebugFormat("UpdateDevice, deviceName='{0}'", deviceName);

                OpenWqlConnection();

                // Get resource ID
                int resourceID = GetDeviceResourceID(deviceName);
                // An unknown name, or a failed lookup that also gives -1, throws. Otherwise the
                // device with the highest ResourceID for that name is updated and its ID returned.
                if (resourceID <= 0) // Device does not exist
                {
                    throw new Exception(string.Format("Unknown deviceName '{0}'", deviceName));
                }

                // Sets and removes variables in one read-modify-write of the device's machine
                // settings; UpdateDeviceVariables applies updates and additions before deletions.
                UpdateDeviceVariables(resourceID, deviceVariableItems, deviceVariablesToDelete);

                Log.DebugFormat("UpdateDevice done, resourceID='{0}'", resourceID);
                return resourceID;
            }
            catch (Exception ex)
            {
                const string errorMessage = "UpdateDevice failed";
                Log.Error(errorMessage, ex);
                throw new SccmException(errorMessage, ex);
            }
        }
       

        /// <summary>
        /// Lists the user device relations for a specific device.
        /// </summary>
        /// <param name="deviceName">The name of the device. Cannot be NULL.</param>
        /// <returns>Returns an array of UserDeviceRelationItem objects.</returns>
        public ICollection<UserDeviceRelationItem> ListUserDeviceRelationsByDeviceName(string deviceName)
        {
            // A null or empty name is rejected before any connection is opened.
            if (string.IsNullOrEmpty(deviceName))
                throw new ArgumentException("deviceName is null or empty");

            try
            {
                Log.Debug("ListUserDeviceRelationsByDeviceName");

                var result = new List<UserDeviceRelationItem>();
                using (var sqlConnection = new SqlConnection(sccmProxyConfig.CMConnectionString))
                {
                    sqlConnection.Open();

                    // UNION merges three sources and drops duplicate rows: users seen in
                    // user-collection deployment states on the device (primary when an active
                    // TypeID 1 relation exists), the configured active primary users (always
                    // primary), and one row with UserResourceID 0 and no user name for the device
                    // itself. The first two keep one row per device and user name and must match a
                    // User_DISC entry. Order: device name, primary first, user name.
                    string queryString = @"DECLARE @pDeviceName NVARCHAR(MAX)
SET @pDeviceName = @deviceName

--------------------------------------------------------------------------------------------------
-- Get latest device resource ID
--------------------------------------------------------------------------------------------------

DECLARE @pDeviceID INT

SELECT
    @pDeviceID = tmpDevice.DeviceID
FROM
    (
        SELECT
            device.ResourceID AS DeviceID,
            ROW_NUMBER() OVER
            (
                PARTITION BY
                    device.Netbios_Name0
                ORDER BY
                    device.ResourceID DESC
            ) AS OrderNo
        FROM
            v_R_System AS device
        WHERE
            device.ResourceID < 2097152000
            AND
            device.Netbios_Name0 = @pDeviceName
    ) AS tmpDevice
WHERE
    tmpDevice.OrderNo = 1

--------------------------------------------------------------------------------------------------
-- Get UserDeviceRelation based on existing DeploymentStates
--------------------------------------------------------------------------------------------------

DECLARE @udr TABLE
(
    DeviceID INT,
    DeviceName NVARCHAR(MAX),
    UserResourceID INT,
    UserName NVARCHAR(MAX)
)

INSERT INTO @udr
    SELECT DISTINCT
        ad.MachineID, -- DeviceID
        ad.MachineName, -- DeviceName
        usr.ResourceID AS UserResourceID,
        ad.UserName
    FROM
        v_AppIntentAssetData AS ad
        LEFT JOIN
        v_CIAssignment AS cia
            ON cia.AssignmentID = ad.AssignmentID
        LEFT JOIN
        v_Collections AS col
            ON col.SiteID = cia.CollectionID
        LEFT JOIN
        v_R_User AS usr
            ON usr.Unique_User_Name0 = ad.UserName
    WHERE
        ad.MachineID = @pDeviceID
        AND
        ad.UserID != 0 -- Not a device status
        AND
        col.CollectionType = 1 -- User Collection

--------------------------------------------------------------------------------------------------
-- Determine if UserDeviceRelation is primary or not and only use latest DeviceID and UserID
--------------------------------------------------------------------------------------------------

SELECT
    users.DeviceID,
    users.DeviceName,
    users.UserResourceID,
    users.UserName,
    userDisc.Full_User_Name0 AS UserDisplayName,
    users.IsPrimaryRelation
FROM
    (
        SELECT
            tmpUdr.DeviceID,
            tmpUdr.DeviceName,
            tmpUdr.UserResourceID,
            tmpUdr.UserName,
            tmpUdr.IsPrimaryRelation
        FROM
            (
                SELECT
                    udr.*,
                    CASE
                        WHEN umr.RelationActive = 1 AND umtr.TypeID = 1 THEN 1 -- TypeID 1 = Primary
                        ELSE 0
                    END AS IsPrimaryRelation,
                    ROW_NUMBER() OVER
                    (
                        PARTITION BY
                            udr.DeviceName,
                            udr.UserName
                        ORDER BY
                            udr.DeviceID DESC,
                            udr.UserResourceID DESC
                    ) AS OrderNo
                FROM
                    @udr AS udr
                    LEFT JOIN
                    UserMachineRelation AS umr
                        ON umr.MachineResourceID = udr.DeviceID
                        AND umr.UniqueUserName = udr.UserName
                    LEFT JOIN
                    UserMachineTypeRelation AS umtr
                        ON umtr.RelationshipResourceID = umr.RelationshipResourceID
            ) AS tmpUdr
        WHERE
            tmpUdr.OrderNo = 1

        UNION

        -- Get the configured primary users. In case no deployment state exist for a user device relation yet, the relation is shown as primary anyway
        SELECT
            tmpUdr.DeviceID,
            tmpUdr.DeviceName,
            tmpUdr.UserResourceID,
            tmpUdr.UserName,
            tmpUdr.IsPrimaryRelation
        FROM
            (
                SELECT
                    device.ResourceID AS DeviceID,
                    device.Netbios_Name0 AS DeviceName,
                    usr.ResourceID As UserResourceID,
                    umr.UniqueUserName AS UserName,
                    1 AS IsPrimaryRelation,
                    ROW_NUMBER() OVER
                    (
                        PARTITION BY
                            device.Netbios_Name0,
                            usr.Unique_User_Name0
                        ORDER BY
                            device.ResourceID DESC
                    ) AS OrderNo
                FROM
                    UserMachineRelation AS umr
                    LEFT JOIN
                    UserMachineTypeRelation AS umtr
                        ON umtr.RelationshipResourceID = umr.RelationshipResourceID
                    INNER JOIN
                    v_R_System AS device
                        ON device.ResourceID = umr.MachineResourceID
                    LEFT JOIN
                    v_R_User AS usr
                        ON usr.Unique_User_Name0 = umr.UniqueUserName
                WHERE
                    umr.MachineResourceID = @pDeviceID
                    AND
                    umr.RelationActive = 1
                    AND
                    umtr.TypeID = 1
            ) AS tmpUdr
        WHERE
            tmpUdr.OrderNo = 1
    ) AS users
    INNER JOIN -- Results in only users that were discovered (else also local users would appear in the result set)
    User_DISC AS userDisc -- Get users full name
        ON userDisc.Unique_User_Name0 = users.UserName
        
UNION

-- Return a row per device without a user name, to show the device -> SYSTEM relationship
SELECT
    device.ResourceID AS DeviceID,
    device.Netbios_Name0 AS DeviceName,
    0 AS UserResourceID,
    NULL AS UserName,
    NULL AS UserDisplayName,
    1 AS IsPrimaryRelation
FROM
    v_R_System AS device
WHERE
    device.ResourceID = @pDeviceID

ORDER BY
    DeviceName,
    IsPrimaryRelation DESC,
    UserName
OPTION(RECOMPILE)";

                    using (var command = CreateSqlCommand(queryString, sqlConnection))
                    {
                        command.Parameters.Add(new SqlParameter("deviceName", deviceName));

                        using (var reader = command.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                var deviceId = reader.GetInt32(0);
                                var deviceName1 = reader.GetString(1);
                                var userResourceId = reader.GetInt32(2);
                                // NULL user and display names occur only on the device's own row;
                                // they stay null instead of becoming empty strings.
                                var userName = reader.IsDBNull(3) ? null : reader.GetString(3);
                                var userDisplayName = reader.IsDBNull(4) ? null : reader.GetString(4);
                                // Convert.ToBoolean maps the 0/1 flag to false/true; any non-zero
                                // value would count as true.
                                var isPrimaryRelation = Convert.ToBoolean(reader.GetInt32(5));

                                var item = new UserDeviceRelationItem()
                                {
                                    DeviceID = deviceId,
                                    DeviceName = deviceName1,
                                    UserID = userResourceId,
                                    UserName = userName,
                                    UserDisplayName = userDisplayName,
                                    IsPrimaryRelation = isPrimaryRelation
                                };

                                result.Add(item);
                            }
                        }
                    }
                }

                Log.DebugFormat("ListUserDeviceRelationsByDeviceName done, Count='{0}'", result.Count);
                return result;
            }
            catch (Exception ex)
            {
                const string errorMessage = "ListUserDeviceRelationsByDeviceName failed";
                Log.Error(errorMessage, ex);
                throw new SccmException(errorMessage, ex);
            }
        }

        /// <summary>
        /// Lists the user device relations for a specific user.
        /// </summary>
        /// <param name="userName">The name of the user (DOMAIN\USERNAME). Cannot be NULL.</param>
        /// <returns>Returns an array of UserDeviceRelationItem objects.</returns>
        public ICollection<UserDeviceRelationItem> ListUserDeviceRelationsByUserName(string userName)
        {
            // A null or empty user name is rejected before any connection is opened.
            if (string.IsNullOrEmpty(userName))
                throw new ArgumentException("userName is null or empty");

            try
            {
                Log.Debug("ListUserDeviceRelationsByUserName");

                var result = new List<UserDeviceRelationItem>();
                using (var sqlConnection = new SqlConnection(sccmProxyConfig.CMConnectionString))
                {
                    sqlConnection.Open();

                    // Mirrors the by-device query, starting from the highest ResourceID for the
                    // given unique user name: relations from user-collection deployment states
                    // plus configured active primary relations, limited to discovered users. There
                    // is no device-only row and no ORDER BY, so rows come in server order. An
                    // unknown user leaves the ID NULL and the list empty.
                    string queryString = @"--------------------------------------------------------------------------------------------------
-- NAME:				UserDeviceRelations_ByDeploymentStatesAndConfiguration_User
--
-- REVISION:			002
-- REVISION DATE:		2013-11-07 16:07
--
-- DESCRIPTION:			Queries the user device relations for a specific user
--
--
-- PARAMETERS:			@pUserName NVARCHAR(MAX)
--						The name of the user (DOMAIN\USERNAME). Cannot be NULL.
--------------------------------------------------------------------------------------------------

DECLARE @pUserName NVARCHAR(MAX)
SET @pUserName = @userName

--------------------------------------------------------------------------------------------------
-- Get latest user resource ID
--------------------------------------------------------------------------------------------------

DECLARE @pUserResourceID INT

SELECT
    @pUserResourceID = tmpUser.UserResourceID
FROM
    (
        SELECT
            usr.ResourceID AS UserResourceID,
            ROW_NUMBER() OVER
            (
                PARTITION BY
                    usr.Unique_User_Name0
                ORDER BY
                    usr.ResourceID DESC
            ) AS OrderNo
        FROM
            v_R_User AS usr
        WHERE
            usr.Unique_User_Name0 = @pUserName
    ) AS tmpUser
WHERE
    tmpUser.OrderNo = 1

--------------------------------------------------------------------------------------------------
-- Get UserDeviceRelation based on existing DeploymentStates
--------------------------------------------------------------------------------------------------

DECLARE @udr TABLE
(
    DeviceID INT,
    DeviceName NVARCHAR(MAX),
    UserResourceID INT,
    UserName NVARCHAR(MAX)
)

INSERT INTO @udr
    SELECT DISTINCT
        ad.MachineID, -- DeviceID
        ad.MachineName, -- DeviceName
        usr.ResourceID AS UserResourceID,
        ad.UserName
    FROM
        v_AppIntentAssetData AS ad
        LEFT JOIN
        v_CIAssignment AS cia
            ON cia.AssignmentID = ad.AssignmentID
        LEFT JOIN
        v_Collections AS col
            ON col.SiteID = cia.CollectionID
        LEFT JOIN
        v_R_User AS usr
            ON usr.Unique_User_Name0 = ad.UserName
    WHERE
        usr.ResourceID = @pUserResourceID
        AND
        col.CollectionType = 1 -- User Collection

--------------------------------------------------------------------------------------------------
-- Determine if UserDeviceRelation is primary or not and only use latest DeviceID and UserID
--------------------------------------------------------------------------------------------------

SELECT
    users.DeviceID,
    users.DeviceName,
    users.UserResourceID,
    users.UserName,
    userDisc.Full_User_Name0 AS UserDisplayName,
    users.IsPrimaryRelation
FROM
    (
        SELECT
            tmpUdr.DeviceID,
            tmpUdr.DeviceName,
            tmpUdr.UserResourceID,
            tmpUdr.UserName,
            tmpUdr.IsPrimaryRelation
        FROM
            (
                SELECT
                    udr.*,
                    CASE
                        WHEN umr.RelationActive = 1 AND umtr.TypeID = 1 THEN 1 -- TypeID 1 = Primary
                        ELSE 0
                    END AS IsPrimaryRelation,
                    ROW_NUMBER() OVER
                    (
                        PARTITION BY
                            udr.DeviceName,
                            udr.UserName
                        ORDER BY
                            udr.DeviceID DESC,
                            udr.UserResourceID DESC
                    ) AS OrderNo
                FROM
                    @udr AS udr
                    LEFT JOIN
                    UserMachineRelation AS umr
                        ON umr.MachineResourceID = udr.DeviceID
                        AND umr.UniqueUserName = udr.UserName
                    LEFT JOIN
                    UserMachineTypeRelation AS umtr
                        ON umtr.RelationshipResourceID = umr.RelationshipResourceID
            ) AS tmpUdr
        WHERE
            tmpUdr.OrderNo = 1

        UNION

        -- Get the configured primary users. In case no deployment state exist for a user device relation yet, the relation is shown as primary anyway
        SELECT
            tmpUdr.DeviceID,
            tmpUdr.DeviceName,
            tmpUdr.UserResourceID,
            tmpUdr.UserName,
            tmpUdr.IsPrimaryRelation
        FROM
            (
                SELECT
                    device.ResourceID AS DeviceID,
                    device.Netbios_Name0 AS DeviceName,
                    usr.ResourceID AS UserResourceID,
                    umr.UniqueUserName AS UserName,
                    1 AS IsPrimaryRelation,
                    ROW_NUMBER() OVER
                    (
                        PARTITION BY
                            device.Netbios_Name0,
                            usr.Unique_User_Name0
                        ORDER BY
                            device.ResourceID DESC
                    ) AS OrderNo
                FROM
                    UserMachineRelation AS umr
                    LEFT JOIN
                    UserMachineTypeRelation AS umtr
                        ON umtr.RelationshipResourceID = umr.RelationshipResourceID
                    INNER JOIN
                    v_R_System AS device
                        ON device.ResourceID = umr.MachineResourceID
                    LEFT JOIN
                    v_R_User AS usr
                        ON usr.Unique_User_Name0 = umr.UniqueUserName
                WHERE
                    usr.ResourceID = @pUserResourceID
                    AND
                    umr.RelationActive = 1
                    AND
                    umtr.TypeID = 1
            ) AS tmpUdr
        WHERE
            tmpUdr.OrderNo = 1
    ) AS users
    INNER JOIN -- Results in only users that were discovered (else also local users would appear in the result set)
    User_DISC AS userDisc -- Get users full name
        ON userDisc.Unique_User_Name0 = users.UserName
OPTION(RECOMPILE)";

                    using (var command = CreateSqlCommand(queryString, sqlConnection))
                    {
                        command.Parameters.Add(new SqlParameter("userName", userName));

                        using (var reader = command.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                var deviceId = reader.GetInt32(0);
                                var deviceName = reader.GetString(1);
                                var userResourceId = reader.GetInt32(2);
                                // NULL user and display names stay null, as in the by-device
                                // listing.
                                var userName1 = reader.IsDBNull(3) ? null : reader.GetString(3);
                                var userDisplayName = reader.IsDBNull(4) ? null : reader.GetString(4);
                                // A non-zero flag maps to true; the query produces only 0 or 1.
                                var isPrimaryRelation = Convert.ToBoolean(reader.GetInt32(5));

                                var item = new UserDeviceRelationItem()
                                {
                                    DeviceID = deviceId,
                                    DeviceName = deviceName,
                                    UserID = userResourceId,
                                    UserName = userName1,
                                    UserDisplayName = userDisplayName,
                                    IsPrimaryRelation = isPrimaryRelation
                                };

                                result.Add(item);
                            }
                        }
                    }
                }

                Log.DebugFormat("ListUserDeviceRelationsByUserName done, Count='{0}'", result.Count);
                return result;
            }
            catch (Exception ex)
            {
                const string errorMessage = "ListUserDeviceRelationsByUserName failed";
                Log.Error(errorMessage, ex);
                throw new SccmException(errorMessage, ex);
            }
        }

        /// <summary>
        /// Lists software deployment states on device level.
        /// </summary>
        /// <param name="deviceName">The name of the device (required).</param>
        /// <returns>Returns a list of SoftwareDeploymentDetailStateItem objects.</returns>
        public ICollection<SoftwareDeploymentDetailStateItem> ListSoftwareDeploymentDetailStates(string deviceName)
        {
            // A null or empty name is rejected before any connection is opened.
            if (string.IsNullOrEmpty(deviceName))
                throw new ArgumentException("deviceName is null or empty");

            try
            {
                Log.DebugFormat("ListSoftwareDeploymentDetailStates, deviceName='{0}'", deviceName);

                var result = new List<SoftwareDeploymentDetailStateItem>();
                using (var sqlConnection = new SqlConnection(sccmProxyConfig.CMConnectionString))
                {
                    sqlConnection.Open();

                    // For each application deployment to a collection the device belongs to, keeps
                    // only the row with the latest status time per assignment. A missing asset
                    // state becomes 4000, and available deployments still at that value are
                    // dropped. CollectionMembershipType is always 1 here. The revision flag is the
                    // IsLatest value of the application CI that the stored state belongs to, and
                    // is NULL when no state exists.
                    string queryString = @"DECLARE @pDeviceName NVARCHAR(MAX)
SET @pDeviceName = @deviceName

--------------------------------------------------------------------------------------------------
-- Get latest device resource ID
--------------------------------------------------------------------------------------------------

DECLARE @pDeviceID INT

SELECT
    @pDeviceID = tmpDevice.DeviceID
FROM
    (
        SELECT
            device.ResourceID AS DeviceID,
            ROW_NUMBER() OVER
            (
                PARTITION BY
                    device.Netbios_Name0
                ORDER BY
                    device.ResourceID DESC
            ) AS OrderNo
        FROM
            v_R_System AS device
        WHERE
            device.ResourceID < 2097152000
            AND
            device.Netbios_Name0 = @pDeviceName
    ) AS tmpDevice
WHERE
    tmpDevice.OrderNo = 1

--------------------------------------------------------------------------------------------------
-- Get application CIs into temporary table to increase query performance
--------------------------------------------------------------------------------------------------

DECLARE @appCIs TABLE
(
    CI_ID INT,
    CI_UniqueID NVARCHAR(300),
    ModelID INT,
    DisplayName NVARCHAR(MAX),
    ModelName NVARCHAR(MAX),
    IsLatest BIT
)

INSERT INTO @appCIs
    SELECT
        CI_ID,
        CI_UniqueID,
        ModelID,
        DisplayName,
        ModelName,
        IsLatest
    FROM
        fn_ListApplicationCIs(0403)

--------------------------------------------------------------------------------------------------
-- Get application status information for device
--------------------------------------------------------------------------------------------------

SELECT
    t2.AssignmentID,
    t2.ApplicationName,
    t2.ApplicationModelName,
    t2.DeploymentAction,
    t2.DeploymentIntent,
    t2.CollectionName,
    t2.CollectionID,
    t2.CollectionMembershipType,
    t2.ApplicationEnforcementState,
    t2.LastStatusTime,
    t2.IsLastStatusFromLatestRevision
FROM
    (
        SELECT
            t1.AssignmentID,
            t1.ApplicationName,
            t1.ApplicationModelName,
            t1.DeploymentAction,
            t1.DeploymentIntent,
            t1.CollectionName,
            t1.CollectionID,
            t1.CollectionMembershipType,
            CAST(t1.ApplicationEnforcementState AS SMALLINT) AS ApplicationEnforcementState,
            t1.LastStatusTime,
            t1.IsLastStatusFromLatestRevision,
            ROW_NUMBER() OVER
            (
                PARTITION BY
                    t1.AssignmentID
                ORDER BY
                    t1.LastStatusTime DESC
            ) AS OrderNo
        FROM
            (
                SELECT
                    deplSum.AssignmentID,
                    deplSum.SoftwareName AS ApplicationName,
                    deplSum.ModelName AS ApplicationModelName,
                    deplSum.DesiredConfigType AS DeploymentAction, -- 1 = Install / 2 = Uninstall
                    deplSum.DeploymentIntent AS DeploymentIntent, -- 1 = Required / 2 = Available
                    deplSum.CollectionName AS CollectionName,
                    coll.CollectionID AS CollectionID,
                    1 AS CollectionMembershipType,
                    CASE
                        WHEN ad.AppEnforcementState IS NULL THEN 4000
                        ELSE ad.AppEnforcementState
                    END AS ApplicationEnforcementState,
                    CASE
                        WHEN ISNULL(ccs.LastComplianceMessageTime, 0) > ISNULL(ccs.LastEnforcementMessageTime, 0) THEN ccs.LastComplianceMessageTime
                        ELSE ccs.LastEnforcementMessageTime
                    END AS LastStatusTime,
                    appCICurrent.IsLatest AS IsLastStatusFromLatestRevision
                FROM
                    v_FullCollectionMembership_valid AS coll
                    LEFT JOIN
                    fn_DeploymentSummary(0409) AS deplSum
                        ON deplSum.CollectionID = coll.CollectionID
                    LEFT JOIN
                    vAppDeploymentAssetData AS ad
                        ON ad.AssignmentID = deplSum.AssignmentID
                        AND ad.MachineID = coll.ResourceID
                    INNER JOIN
                    v_CIAssignment AS cia
                        ON cia.AssignmentID = deplSum.AssignmentID
                    LEFT JOIN
                    CI_CurrentComplianceStatus AS ccs
                        ON ccs.CI_CurrentComplianceStatusID = ad.CI_CurrentComplianceStatusID

                    -- Get the CI that matches the assignments CI, which is always the latest CI revision (needed to get ModelID of the application)
                    LEFT JOIN
                    @appCIs AS appCILatest
                        ON appCILatest.CI_ID = ad.AppCI

                    -- Get additional application status information by its CI
                    LEFT JOIN vCICurrentComplianceStatus AS appCIState
                        ON appCIState.ModelID = appCILatest.ModelID
                        AND appCIState.ItemKey = ccs.ItemKey
                        AND appCIState.UserID = ccs.UserID

                    -- Get the CI information that matches the CI of which a state exists to determine if the state information belongs to the latest CI revision
                    LEFT JOIN @appCIs AS appCICurrent
                        ON appCIState.CI_ID = appCICurrent.CI_ID
                WHERE
                    coll.ResourceID = @pDeviceID
                    AND
                    deplSum.FeatureType = 1 -- show only application deployments
                    AND NOT
                    ( -- Exclude Available Deployments with Status Unknown
                        deplSum.DeploymentIntent = 2
                        AND
                        (
                            ad.AppEnforcementState = 4000
                            OR
                            ad.AppEnforcementState IS NULL
                        )
                    )
            ) AS t1
    ) AS t2
WHERE
    t2.OrderNo = 1
ORDER BY
    t2.ApplicationName,
    t2.CollectionName
OPTION(RECOMPILE)";

                    using (var command = CreateSqlCommand(queryString, sqlConnection))
                    {
                        command.Parameters.Add(new SqlParameter("deviceName", deviceName));

                        using (var reader = command.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                // Row mapping is shared with the user overload through
                                // CreateSoftwareDeploymentDetailState, so both queries must keep
                                // the same eleven columns in the same order.
                                var item = CreateSoftwareDeploymentDetailState(reader);
                                result.Add(item);
                            }
                        }
                    }
                }

                Log.DebugFormat("ListSoftwareDeploymentDetailStates done, Count='{0}'", result.Count);
                return result;
            }
            catch (Exception ex)
            {
                const string errorMessage = "ListSoftwareDeploymentDetailStates failed";
                Log.Error(errorMessage, ex);
                throw new SccmException(errorMessage, ex);
            }
        }

        /// <summary>
        /// Lists software deployment states on user device relation level.
        /// </summary>
        /// <param name="deviceName">The name of the device (required).</param>
        /// <param name="userName">The user name (required).</param>
        /// <returns>Returns a list of SoftwareDeploymentDetailStateItem objects.</returns>
        public ICollection<SoftwareDeploymentDetailStateItem> ListSoftwareDeploymentDetailStates(string deviceName, string userName, bool isPrimaryRelation)
        {
            // Both names are required here, unlike ListSoftwareDeploymentDTStates, which accepts
            // null names.
            if (string.IsNullOrEmpty(deviceName))
                throw new ArgumentException("deviceName is null or empty");
            if (string.IsNullOrEmpty(userName))
                throw new ArgumentException("userName is null or empty");

            try
            {
                Log.DebugFormat("ListSoftwareDeploymentDetailStates, deviceName='{0}' userName='{1}'", deviceName, userName);

                var result = new List<SoftwareDeploymentDetailStateItem>();
                using (var sqlConnection = new SqlConnection(sccmProxyConfig.CMConnectionString))
                {
                    sqlConnection.Open();

                    // Resolves device and user IDs, then lists the user's collections: 1 for a
                    // direct member, 2 when membership comes only through a group, as the query
                    // labels them. Deployments to those collections are joined to the user's
                    // device relations, limited to the resolved device, and reduced to the latest
                    // status per assignment as in the device overload.
                    string queryString = @"DECLARE @pDeviceName NVARCHAR(MAX)
SET @pDeviceName = @deviceName

DECLARE @pUserName NVARCHAR(MAX)
SET @pUserName = @userName

--------------------------------------------------------------------------------------------------
-- Get latest device resource ID
--------------------------------------------------------------------------------------------------

DECLARE @pDeviceID INT

SELECT
    @pDeviceID = tmpDevice.DeviceID
FROM
    (
        SELECT
            device.ResourceID AS DeviceID,
            ROW_NUMBER() OVER
            (
                PARTITION BY
                    device.Netbios_Name0
                ORDER BY
                    device.ResourceID DESC
            ) AS OrderNo
        FROM
            v_R_System AS device
        WHERE
            device.ResourceID < 2097152000
            AND
            device.Netbios_Name0 = @pDeviceName
    ) AS tmpDevice
WHERE
    tmpDevice.OrderNo = 1

--------------------------------------------------------------------------------------------------
-- Get latest user resource ID
--------------------------------------------------------------------------------------------------

DECLARE @pUserID INT

SELECT
    @pUserID = tmpUser.ResourceID
FROM
    (
        SELECT
            usr.ResourceID,
            ROW_NUMBER() OVER
            (
                PARTITION BY
                    usr.Unique_User_Name0
                ORDER BY
                    usr.ResourceID DESC
            ) AS OrderNo
        FROM
            v_R_User AS usr
        WHERE
            usr.Unique_User_Name0 = @pUserName
    ) AS tmpUser
WHERE
    tmpUser.OrderNo = 1

--------------------------------------------------------------------------------------------------
-- Get users collection memberships
--------------------------------------------------------------------------------------------------

DECLARE @ucm TABLE
(
    CollectionID NCHAR(8),
    UserID INT,
    UniqueUserName NVARCHAR(MAX),
    RelationType INT
)

INSERT INTO @ucm
    SELECT
        expMembers.SiteID AS CollectionID,
        usr.ResourceID,
        usr.Unique_User_Name0 AS UniqueUserName,
        CASE
            WHEN members.CollectionID IS NULL THEN 2 -- Indirect relation (AD Group)
            ELSE 1 -- Direct relation
        END AS RelationType
    FROM
        v_CollectionExpandedUserMembers AS expMembers
        LEFT JOIN
        v_FullCollectionMembership AS members
            ON members.CollectionID = expMembers.SiteID
            AND members.ResourceID = expMembers.UserItemKey
        LEFT JOIN
        v_R_User AS usr
            ON usr.ResourceID = expMembers.UserItemKey
    WHERE
        usr.ResourceID = @pUserID

--------------------------------------------------------------------------------------------------
-- Get application CIs into temporary table to increase query performance
--------------------------------------------------------------------------------------------------

DECLARE @appCIs TABLE
(
    CI_ID INT,
    CI_UniqueID NVARCHAR(300),
    ModelID INT,
    DisplayName NVARCHAR(MAX),
    ModelName NVARCHAR(MAX),
    IsLatest BIT
)

INSERT INTO @appCIs
    SELECT
        CI_ID,
        CI_UniqueID,
        ModelID,
        DisplayName,
        ModelName,
        IsLatest
    FROM
        fn_ListApplicationCIs(0403)

--------------------------------------------------------------------------------------------------
-- Get application status information for the user device relation
--------------------------------------------------------------------------------------------------

SELECT
    t2.AssignmentID,
    t2.ApplicationName,
    t2.ApplicationModelName,
    t2.DeploymentAction,
    t2.DeploymentIntent,
    t2.CollectionName,
    t2.CollectionID,
    t2.CollectionMembershipType,
    t2.ApplicationEnforcementState,
    t2.LastStatusTime,
    t2.IsLastStatusFromLatestRevision
FROM
    (
        SELECT
            t1.AssignmentID,
            t1.ApplicationName,
            t1.ApplicationModelName,
            t1.DeploymentAction,
            t1.DeploymentIntent,
            t1.CollectionName,
            t1.CollectionID,
            t1.CollectionMembershipType,
            CAST(t1.ApplicationEnforcementState AS SMALLINT) AS ApplicationEnforcementState,
            t1.LastStatusTime,
            t1.IsLastStatusFromLatestRevision,
            ROW_NUMBER() OVER
            (
                PARTITION BY
                    t1.AssignmentID
                ORDER BY
                    t1.LastStatusTime DESC
            ) AS OrderNo
        FROM
            (
                SELECT
                    deplSum.AssignmentID,
                    deplSum.SoftwareName AS ApplicationName,
                    deplSum.ModelName AS ApplicationModelName,
                    deplSum.DesiredConfigType AS DeploymentAction, -- 1 = Install / 2 = Uninstall
                    deplSum.DeploymentIntent AS DeploymentIntent, -- 1 = Required / 2 = Available
                    deplSum.CollectionName AS CollectionName,
                    coll.CollectionID AS CollectionID,
                    coll.RelationType AS CollectionMembershipType,
                    CASE
                        WHEN ad.AppEnforcementState IS NULL THEN 4000
                        ELSE ad.AppEnforcementState
                    END AS ApplicationEnforcementState,
                    CASE
                        WHEN ISNULL(ccs.LastComplianceMessageTime, 0) > ISNULL(ccs.LastEnforcementMessageTime, 0) THEN ccs.LastComplianceMessageTime
                        ELSE ccs.LastEnforcementMessageTime
                    END AS LastStatusTime,
                    appCICurrent.IsLatest AS IsLastStatusFromLatestRevision
                FROM
                    fn_DeploymentSummary(0409) AS deplSum
                    LEFT JOIN
                    @ucm AS coll
                        ON coll.CollectionID = deplSum.CollectionID
                    LEFT JOIN
                    UserMachineRelation AS umr
                        ON umr.UniqueUserName = coll.UniqueUserName
                    LEFT JOIN
                    UserMachineTypeRelation AS umtr
                        ON umtr.RelationshipResourceID = umr.RelationshipResourceID
                    LEFT JOIN
                    v_R_System AS d
                        ON d.ResourceID = umr.MachineResourceID
                    LEFT JOIN
                    vAppDeploymentAssetData AS ad
                        ON ad.AssignmentID = deplSum.AssignmentID
                        AND ad.UserName = coll.UniqueUserName
                        AND ad.MachineID = umr.MachineResourceID
                    INNER JOIN
                    v_CIAssignment AS cia
                        ON cia.AssignmentID = deplSum.AssignmentID
                    LEFT JOIN
                    CI_CurrentComplianceStatus AS ccs
                        ON ccs.CI_CurrentComplianceStatusID = ad.CI_CurrentComplianceStatusID

                    -- Get the CI that matches the assignments CI, which is always the latest CI revision (needed to get ModelID of the application)
                    LEFT JOIN
                    @appCIs AS appCILatest
                        ON appCILatest.CI_ID = ad.AppCI

                    LEFT JOIN vCICurrentComplianceStatus AS appCIState
                            ON appCIState.ModelID = appCILatest.ModelID
                            AND appCIState.ItemKey = ccs.ItemKey
                            AND appCIState.UserID = ccs.UserID

                    -- Get the CI information that matches the CI of which a state exists to determine if the state information belongs to the latest CI revision
                    LEFT JOIN @appCIs AS appCICurrent
                            ON appCIState.CI_ID = appCICurrent.CI_ID
                WHERE
                    deplSum.FeatureType = 1 -- show only application deployments
                    AND
                    umr.MachineResourceID = @pDeviceID
                    AND NOT
                    ( -- Exclude Available Deployments with Status Unknown
                        deplSum.DeploymentIntent = 2
                        AND
                        (
                            ad.AppEnforcementState = 4000
                            OR
                            ad.AppEnforcementState IS NULL
                        )
                    )
            ) AS t1
    ) AS t2
WHERE
    t2.OrderNo = 1
ORDER BY
    t2.ApplicationName,
    t2.CollectionName
OPTION(RECOMPILE)";

                    using (var command = CreateSqlCommand(queryString, sqlConnection))
                    {
                        command.Parameters.Add(new SqlParameter("deviceName", deviceName));
                        // Both names go in as parameters and are copied into local variables at
                        // the top of the batch before use.
                        command.Parameters.Add(new SqlParameter("userName", userName));

                        using (var reader = command.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                var item = CreateSoftwareDeploymentDetailState(reader);
                                result.Add(item);
                            }
                        }
                    }
                }

                Log.DebugFormat("ListSoftwareDeploymentDetailStates done, Count='{0}'", result.Count);
                return result;
            }
            catch (Exception ex)
            {
                const string errorMessage = "ListSoftwareDeploymentDetailStates failed";
                Log.Error(errorMessage, ex);
                throw new SccmException(errorMessage, ex);
            }
        }

        /// <summary>
        /// Lists software deployment type states.
        /// </summary>
        /// <param name="deviceName">The name of the device (required).</param>
        /// <param name="userName">The user name (required).</param>
        /// <param name="assignmentID">The assignment ID that should be detailed.</param>
        /// <returns>Returns a list of SoftwareDeploymentDTStateItem objects.</returns>
        public ICollection<SoftwareDeploymentDTStateItem> ListSoftwareDeploymentDTStates(string deviceName, string userName, int assignmentID)
        {
            // No argument validation here: null names are sent as empty strings below, and any
            // assignment ID is accepted.
            try
            {
                Log.DebugFormat("ListSoftwareDeploymentDTStates, deviceName='{0}' userName='{1}' assignmentID='{2}'", deviceName, userName, assignmentID);

                var result = new List<SoftwareDeploymentDTStateItem>();
                using (var sqlConnection = new SqlConnection(sccmProxyConfig.CMConnectionString))
                {
                    sqlConnection.Open();

                    // Lists deployment-type states for one assignment. With a resolved user ID,
                    // that user's states on the device are returned; when no user resolves,
                    // @pUserID stays NULL and only device states ('(SYSTEM)' with UserItemKey 0)
                    // are returned. Exit codes from the deployment-type XML digests are matched by
                    // CI and code, and requirement rows are linked to their deployment type and
                    // latest application CI.
                    string queryString = @"DECLARE @pUserName NVARCHAR(MAX)
SET @pUserName = @userName

DECLARE @pDeviceName NVARCHAR(MAX)
SET @pDeviceName = @deviceName

DECLARE @pAssignmentID INT
SET @pAssignmentID = @assignmentID

--------------------------------------------------------------------------------------------------
-- Get latest device resource ID
--------------------------------------------------------------------------------------------------

DECLARE @pDeviceID INT

SELECT
    @pDeviceID = tmpDevice.DeviceID
FROM
    (
        SELECT
            device.ResourceID AS DeviceID,
            ROW_NUMBER() OVER
            (
                PARTITION BY
                    device.Netbios_Name0
                ORDER BY
                    device.ResourceID DESC
            ) AS OrderNo
        FROM
            v_R_System AS device
        WHERE
            device.ResourceID < 2097152000
            AND
            device.Netbios_Name0 = @pDeviceName
    ) AS tmpDevice
WHERE
    tmpDevice.OrderNo = 1

--------------------------------------------------------------------------------------------------
-- Get latest user resource ID
--------------------------------------------------------------------------------------------------

DECLARE @pUserID INT

IF @pUserName IS NOT NULL
BEGIN
    SELECT
        @pUserID = tmpUser.ResourceID
    FROM
        (
            SELECT
                usr.ResourceID,
                ROW_NUMBER() OVER
                (
                    PARTITION BY
                        usr.Unique_User_Name0
                    ORDER BY
                        usr.ResourceID DESC
                ) AS OrderNo
            FROM
                v_R_User AS usr
            WHERE
                usr.Unique_User_Name0 = @pUserName
        ) AS tmpUser
    WHERE
        tmpUser.OrderNo = 1
END
ELSE
BEGIN
    SET @pUserID = NULL
END

--------------------------------------------------------------------------------------------------
-- Get deployment type CIs into temporary table to increase query performance
--------------------------------------------------------------------------------------------------

DECLARE @dtCIs TABLE
(
    CI_ID INT,
    CI_UniqueID NVARCHAR(300),
    ModelID INT,
    AppModelName NVARCHAR(MAX),
    DisplayName NVARCHAR(MAX),
    ModelName NVARCHAR(MAX),
    IsLatest BIT
)

INSERT INTO @dtCIs
    SELECT
        CI_ID,
        CI_UniqueID,
        ModelID,
        AppModelName,
        DisplayName,
        ModelName,
        IsLatest
    FROM
        fn_ListDeploymentTypeCIs(0403)

--------------------------------------------------------------------------------------------------
-- Get known exit codes defined in deployment types into temporary table to increase performance
--------------------------------------------------------------------------------------------------

DECLARE @dtExitCodes TABLE
(
    CI_ID INT,
    ExitCode INT,
    Name NVARCHAR(MAX),
    Description NVARCHAR(MAX),
    Type NVARCHAR(MAX)
)

;WITH XMLNAMESPACES(N'http://schemas.microsoft.com/SystemCenterConfigurationManager/2009/AppMgmtDigest' as app)
INSERT INTO @dtExitCodes
    SELECT
        ci.CI_ID,
        pkgDigest.ExitCodes.value('@Code','INT') AS ExitCode,
        pkgDigest.ExitCodes.value('@Name','NVARCHAR(MAX)') AS Name,
        pkgDigest.ExitCodes.value('.','NVARCHAR(MAX)') AS Description,
        pkgDigest.ExitCodes.value('@Class','NVARCHAR(MAX)') AS Type
    FROM
        vCI_ConfigurationItems AS ci
    CROSS APPLY
        SDMPackageDigest.nodes('/app:AppMgmtDigest/app:DeploymentType/app:Installer/app:CustomData/app:ExitCodes/app:ExitCode') AS pkgDigest(ExitCodes)
    WHERE
        ci.CIType_ID = 21

--------------------------------------------------------------------------------------------------
-- Get application deployment type status information for user device relation and assignment
--------------------------------------------------------------------------------------------------

SELECT
    dtCILatest.DisplayName AS DeploymentTypeName,
    dtCILatest.ModelName AS DeploymentTypeModelName,
    ad.EnforcementState AS DeploymentTypeEnforcementState,

    -- Determine latest status time by comparing the LastComplianceMessageTime and the LastEnforcementMessageTime
    CASE
        WHEN ISNULL(ccs.LastComplianceMessageTime, 0) > ISNULL(ccs.LastEnforcementMessageTime, 0) THEN ccs.LastComplianceMessageTime
        ELSE ccs.LastEnforcementMessageTime
    END AS LastStatusTime,

    CASE
        WHEN ad.EnforcementState IS NULL THEN NULL
        ELSE dtCICurrent.IsLatest
    END AS IsLastStatusFromLatestRevision,

    -- Error details
    errorDetails.ErrorCode AS ExitCode,

    -- Exit code details from Deployment Type
    dtExitCodes.Type AS ExitCodeDTType,
    dtExitCodes.Name AS ExitCodeDTName,
    dtExitCodes.Description AS ExitCodeDTDescription,
    
    -- RNM details
    rnmDetails.RequirementType AS RequirementType,
    rnmDetails.RequirementName AS RequirementRuleName,
    rnmAppCI.DisplayName AS RequirementApplicationName,
    rnmAppCI.ModelName AS RequirementApplicationModelName,
    rnmDT.DisplayName AS RequirementDeploymentTypeName,
    rnmDT.ModelName AS RequirementDeploymentTypeModelName
FROM
    vAppDeploymentAssetData AS ad

    --  -- App details
    --  LEFT JOIN vAppDeploymentAssetDetails as dtDetails
        --ON ad.AssignmentID = dtDetails.AssignmentID
        --AND ad.MachineID = dtDetails.MachineID
        --AND ad.UserName = dtDetails.UserName
        --AND ad.DTCI = dtDetails.DTCI

    -- Get the CI that matches the assignments CI, which is always the latest CI revision (needed to get ModelID of the deployment type)
    LEFT JOIN @dtCIs AS dtCILatest
        ON ad.DTCI = dtCILatest.CI_ID
    
    INNER JOIN
    CI_CurrentComplianceStatus AS ccs
        ON ccs.CI_CurrentComplianceStatusID = ad.CI_CurrentComplianceStatusID

    LEFT JOIN vCICurrentComplianceStatus AS dtCIState
            ON dtCIState.ModelID = dtCILatest.ModelID
            AND dtCIState.ItemKey = ccs.ItemKey
            AND dtCIState.UserID = ccs.UserID

    LEFT JOIN @dtCIs AS dtCICurrent
        ON dtCIState.CI_ID = dtCICurrent.CI_ID

    -- Error details
    LEFT JOIN vAppDeploymentErrorAssetDetails AS errorDetails
        ON ad.MachineID = errorDetails.MachineID
        AND ad.UserName = errorDetails.UserName
        AND ad.AssignmentID = errorDetails.AssignmentID
        AND ad.DTCI = errorDetails.DTCI

    -- Exit code details from Deployment Type
    LEFT JOIN @dtExitCodes AS dtExitCodes
        ON dtCICurrent.CI_ID = dtExitCodes.CI_ID
        AND errorDetails.ErrorCode = dtExitCodes.ExitCode

    -- RNM details
    LEFT JOIN vAppDeploymentRNMAssetDetails AS rnmDetails
        ON ad.MachineID = rnmDetails.MachineID
        AND ad.UserName = rnmDetails.UserName
        AND ad.AssignmentID = rnmDetails.AssignmentID
        AND ad.DTCI = rnmDetails.DTCI -- The RNM details are joined to the latest deployment type CI
    LEFT JOIN @dtCIs AS rnmDT
        ON rnmDT.CI_UniqueID = rnmDetails.UniqueRequirementName
    LEFT JOIN fn_ListApplicationCIs(0403) AS rnmAppCI
        ON rnmAppCI.ModelName = rnmDT.AppModelName
        AND rnmAppCI.IsLatest = 1
WHERE
    ad.AssignmentID = @pAssignmentID
    AND
    (
        ( -- pUserID is NULL -> show only device based states
            @pUserID IS NULL
            AND
            ad.MachineID = @pDeviceID
            AND
            (
                ad.UserName = '(SYSTEM)'
                AND
                ad.UserItemKey = 0
            ) -- show only device based states (user = SYSTEM or NULL)
        )
        OR
        ( -- pUserID is not NULL -> show user based states for user device relation
            ad.MachineID = @pDeviceID
            AND
            ad.UserItemKey = @pUserID
        )
    )
ORDER BY
    DeploymentTypeName
OPTION(RECOMPILE)";

                    using (var command = CreateSqlCommand(queryString, sqlConnection))
                    {
                        // An empty user name makes the batch's IS NOT NULL branch run a lookup
                        // that finds no user unless one has an empty unique name, so @pUserID
                        // stays NULL and the device-only branch applies.
                        command.Parameters.Add(new SqlParameter("userName", userName ?? string.Empty));
                        command.Parameters.Add(new SqlParameter("deviceName", deviceName ?? string.Empty));
                        // The assignment ID is added with an explicit Int type; the names use the
                        // SqlParameter(string, object) form.
                        command.Parameters.Add("@assignmentID", SqlDbType.Int).Value = assignmentID;

                        using (var reader = command.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                // The column layout must match CreateSoftwareDeploymentDTState:
                                // fifteen columns, from deployment type name to requirement
                                // deployment type model name.
                                var item = CreateSoftwareDeploymentDTState(reader);
                                result.Add(item);
                            }
                        }
                    }
                }

                Log.DebugFormat("ListSoftwareDeploymentDTStates done, Count='{0}'", result.Count);
                return result;
            }
            catch (Exception ex)
            {
                const string errorMessage = "ListSoftwareDeploymentDTStates failed";
                Log.Error(errorMessage, ex);
                throw new SccmException(errorMessage, ex);
            }
        }

        /// <summary>
        /// Checks if the device identified by the given deviceName is member of the SCCM collection, that matches the id specified by collectionID.
        /// </summary>
        /// <param name="deviceName">The name of the device to check (required).</param>
        /// <param name="collectionID">The collectionID to check for (required).</param>
        /// <returns>True if the device is a member, otherwise false.</returns>
        public bool CheckDeviceExistsInCollection(string deviceName, string collectionID)
        {
            // No validation here: null arguments are sent as empty strings and normally find no
            // row, giving false.
            try
            {
                Log.Debug("CheckDeviceExistsInCollection");
                var returnValue = false;

                using (var sqlConnection = new SqlConnection(sccmProxyConfig.CMConnectionString))
                {
                    sqlConnection.Open();

                    string queryString = @"SELECT cm.CollectionID, cm.ResourceID AS DeviceResourceID, cm.Name AS DeviceName
                                    FROM v_FullCollectionMembership AS cm WHERE cm.ResourceType = @resourceType 
                                    AND cm.Name = @deviceName 
                                    AND cm.CollectionID = @collectionID";

                    using (var command = CreateSqlCommand(queryString, sqlConnection))
                    {
                        // Restricts rows to ResourceType.Device, passed as its integer value with
                        // an explicit Int type.
                        command.Parameters.Add("@resourceType", SqlDbType.Int).Value = (int)ResourceType.Device;
                        command.Parameters.Add(new SqlParameter("deviceName", deviceName ?? string.Empty));
                        command.Parameters.Add(new SqlParameter("collectionID", collectionID ?? string.Empty));

                        using (var reader = command.ExecuteReader())
                        {
                            // HasRows is enough: membership is true as soon as one matching row
                            // exists, and no row is read.
                            returnValue = reader.HasRows;
                        }
                    }
                }

                Log.DebugFormat("CheckDeviceExistsInCollection done, Device '{0}' is {1}member of the Collection with ID '{2}'", deviceName, returnValue ? string.Empty : "not ", collectionID);
                return returnValue;
            }
            catch (Exception ex)
            {
                const string errorMessage = "CheckDeviceExistsInCollection failed";
                Log.Error(errorMessage, ex);
                throw new SccmException(errorMessage, ex);
            }
        }

        /// <summary>
        /// Lists the specified device's primary user.
        /// </summary>
        /// <param name="deviceName">The name of the device (required).</param>
        /// <returns>Propeties of the primary user.</returns>
        public ICollection<UserInfoItem> ListPrimaryUsers(string deviceName)
        {
            // A null or empty name is rejected before any connection is opened.
            if (string.IsNullOrEmpty(deviceName))
                throw new ArgumentException("deviceName is null or empty");

            try
            {
                Log.DebugFormat("ListPrimaryUsers, deviceName='{0}'", deviceName);

                var result = new List<UserInfoItem>();
                using (var sqlConnection = new SqlConnection(sccmProxyConfig.CMConnectionString))
                {
                    sqlConnection.Open();

                    // Resolves the name to the highest ResourceID below the fixed bound, then
                    // returns each user in an active TypeID 1 relation with that device. All joins
                    // are inner, so a relation whose user is missing from v_R_User is left out,
                    // and a name that resolves to nothing gives an empty list.
                    string queryString = @"--------------------------------------------------------------------------------------------------
-- NAME:				PrimaryUsers
--
-- REVISION:			002
-- REVISION DATE:		2015-12-11 13:30
--
-- DESCRIPTION:			Gets the primary users of a specific device.
--
-- PARAMETERS:			@pDeviceName NVARCHAR(MAX)
--						The name of the device. Cannot be NULL.
--------------------------------------------------------------------------------------------------

DECLARE @pDeviceName NVARCHAR(MAX)
SET @pDeviceName = @deviceName

--------------------------------------------------------------------------------------------------
-- Get latest device resource ID
--------------------------------------------------------------------------------------------------

DECLARE @pDeviceID INT

SELECT
    @pDeviceID = tmpDevice.DeviceID
FROM
    (
        SELECT
            device.ResourceID AS DeviceID,
            ROW_NUMBER() OVER
            (
                PARTITION BY
                    device.Netbios_Name0
                ORDER BY
                    device.ResourceID DESC
            ) AS OrderNo
        FROM
            v_R_System AS device
        WHERE
            device.ResourceID < 2097152000
            AND
            device.Netbios_Name0 = @pDeviceName
    ) AS tmpDevice
WHERE
    tmpDevice.OrderNo = 1

--------------------------------------------------------------------------------------------------
-- Get primary users for device
--------------------------------------------------------------------------------------------------

SELECT
    usr.ResourceID as UserResourceID,
    usr.Full_User_Name0 as FullName,
    usr.User_Name0 as UserName,
    usr.Windows_NT_Domain0 as DomainName,
    usr.Unique_User_Name0 as UniqueUserName,
    umr.MachineResourceID as DeviceResourceID
FROM
    UserMachineRelation AS umr
    JOIN
    UserMachineTypeRelation AS umtr
        ON umtr.RelationshipResourceID = umr.RelationshipResourceID
    JOIN
    v_R_System AS device
        ON device.ResourceID = umr.MachineResourceID
    JOIN
    v_R_User AS usr
        ON usr.Unique_User_Name0 = umr.UniqueUserName
WHERE
    umr.MachineResourceID = @pDeviceID
    AND
    umr.RelationActive = 1 -- Relation is active
    AND
    umtr.TypeID = 1 -- Type 1 = Primary User
OPTION(RECOMPILE)";

                    using (var command = CreateSqlCommand(queryString, sqlConnection))
                    {
                        command.Parameters.Add(new SqlParameter("deviceName", deviceName));

                        using (var reader = command.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                var resourceId = reader.GetInt32(0);
                                // A NULL name column becomes an empty string, as in the user list.
                                var fullName = reader.IsDBNull(1) ? string.Empty : reader.GetString(1);
                                var userName = reader.IsDBNull(2) ? string.Empty : reader.GetString(2);
                                var domainName = reader.IsDBNull(3) ? string.Empty : reader.GetString(3);
                                var uniqueUserName = reader.IsDBNull(4) ? string.Empty : reader.GetString(4);
                                // DeviceResourceID is read without a NULL check; it is the
                                // resolved device ID and equal on every row.
                                var deviceResourceId = reader.GetInt32(5);

                                var item = new UserInfoItem()
                                {
                                    ResourceID = resourceId,
                                    FullName = fullName,
                                    UserName = userName,
                                    DomainName = domainName,
                                    UniqueUserName = uniqueUserName,
                                    DeviceResourceID = deviceResourceId
                                };
                                result.Add(item);
                            }
                        }
                    }
                }

                Log.DebugFormat("ListPrimaryUsers done, Count='{0}'", result.Count);
                return result;
            }
            catch (Exception ex)
            {
                const string errorMessage = "ListPrimaryUsers failed";
                Log.Error(errorMessage, ex);
                throw new SccmException(errorMessage, ex);
            }
        }

        /// <summary>
        /// Lists all primary users from all devices.
        /// </summary>
        /// <returns>Propeties of the primary user.</returns>
        public ICollection<UserInfoItem> ListPrimaryUsers()
        {
            // Same user columns as the per-device overload, but for every device at once and
            // without the resource ID bound; a user who is primary on several devices appears once
            // per device.
            try
            {
                Log.Debug("ListPrimaryUsers");

                var flatResult = new List<UserInfoItem>();

                using (var sqlConnection = new SqlConnection(sccmProxyConfig.CMConnectionString))
                {
                    sqlConnection.Open();

                    using (var command = CreateSqlCommand(@"SELECT
    usr.ResourceID as UserResourceID,
    usr.Full_User_Name0 as FullName,
    usr.User_Name0 as UserName,
    usr.Windows_NT_Domain0 as DomainName,
    usr.Unique_User_Name0 as UniqueUserName,
    umr.MachineResourceID as DeviceResourceID
FROM
    UserMachineRelation AS umr
    JOIN
    UserMachineTypeRelation AS umtr
        ON umtr.RelationshipResourceID = umr.RelationshipResourceID
    JOIN
    v_R_System AS device
        ON device.ResourceID = umr.MachineResourceID
    JOIN
    v_R_User AS usr
        ON usr.Unique_User_Name0 = umr.UniqueUserName
WHERE
    umr.RelationActive = 1 -- Relation is active
    AND
    umtr.TypeID = 1 -- Type 1 = Primary User", sqlConnection))
                    {
                        using (var reader = command.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                var resourceId = reader.GetInt32(0);
                                // NULL name columns become empty strings; both resource ID columns
                                // are read without NULL checks.
                                var fullName = reader.IsDBNull(1) ? string.Empty : reader.GetString(1);
                                var userName = reader.IsDBNull(2) ? string.Empty : reader.GetString(2);
                                var domainName = reader.IsDBNull(3) ? string.Empty : reader.GetString(3);
                                var uniqueUserName = reader.IsDBNull(4) ? string.Empty : reader.GetString(4);
                                var deviceResourceId = reader.GetInt32(5);
                                
                                var item = new UserInfoItem()
                                {
                                    ResourceID = resourceId,
                                    FullName = fullName,
                                    UserName = userName,
                                    DomainName = domainName,
                                    UniqueUserName = uniqueUserName,
                                    DeviceResourceID = deviceResourceId
                                };
                                flatResult.Add(item);
                            }
                        }
                    }
                }

                Log.DebugFormat("ListPrimaryUsers done, Count='{0}'", flatResult.Count);
                return flatResult;
            }
            catch (Exception ex)
            {
                const string errorMessage = "ListPrimaryUsers failed";
                Log.Error(errorMessage, ex);
                throw new SccmException(errorMessage, ex);
            }
        }

        /// <summary>
        /// Adds the specified users as primary users.
        /// </summary>
        /// <param name="deviceName">The name of the device (required).</param>
        /// <param name="userNames">The ame of the users to be added (required, minimum 1).</param>
        /// <returns>The number of users added.</returns>
        public int AddPrimaryUsers(string deviceName, params string[] userNames)
        {
            // An empty userNames array is valid and returns 0; a null or empty name rejects the
            // whole call.
            if (string.IsNullOrEmpty(deviceName))
                throw new ArgumentException("deviceName is null or empty");
            if (userNames == null)
                throw new ArgumentNullException("userNames");
            if (userNames.Count(x => string.IsNullOrEmpty(x)) > 0)
                throw new ArgumentException("userName is null or empty");

            try
            {
                int numberAddedResources = 0;

                // The WMI connection is opened before the device lookup because each relation is
                // created through a provider method.
                OpenWqlConnection();

                int resourceID = GetDeviceResourceID(deviceName);
                // An unknown or unresolvable device name throws before any relation is created.
                if (resourceID <= 0) // Device does not exist
                {
                    throw new Exception(string.Format("Unknown deviceName '{0}'", deviceName));
                }

                // Users are handled one by one. A provider error part way throws and leaves
                // earlier relations in place; otherwise the count is the number of
                // CreateRelationShip calls that returned 0.
                foreach (var userName in userNames)
                {
                    if (AddUserDeviceRelation(resourceID, userName))
                        numberAddedResources++;
                }

                return numberAddedResources;
            }
            catch (Exception ex)
            {
                const string errorMessage = "AddPrimaryUsers failed";
                Log.Error(errorMessage, ex);
                throw new SccmException(errorMessage, ex);
            }
        }

        /// <summary>
        /// Deletes the specified users as primary users.
        /// </summary>
        /// <param name="deviceName">The name of the device (required).</param>
        /// <param name="userNames">The ame of the users to be deleted (required, minimum 1).</param>
        /// <returns>The number of users deleted.</returns>
        public Int32 DeletePrimaryUsers(string deviceName, params string[] userNames)
        {
            // Same validation as AddPrimaryUsers: an empty array returns 0.
            if (string.IsNullOrEmpty(deviceName))
                throw new ArgumentException("deviceName is null or empty");
            if (userNames == null)
                throw new ArgumentNullException("userNames");
            if (userNames.Count(x => string.IsNullOrEmpty(x)) > 0)
                throw new ArgumentException("userName is null or empty");

            try
            {
                int numberDeletedResources = 0;

                OpenWqlConnection();

                int resourceID = GetDeviceResourceID(deviceName);
                // An unknown or unresolvable device name throws before any relation is touched.
                if (resourceID <= 0) // Device does not exist
                {
                    throw new Exception(string.Format("Unknown deviceName '{0}'", deviceName));
                }

                foreach (var userName in userNames)
                {
                    // Each user adds the number of relationship instances whose primary type was
                    // removed, which is 0 when none exists and may be more than 1 when several
                    // instances match.
                    numberDeletedResources += DeleteUserDeviceRelation(resourceID, userName);
                }

                return numberDeletedResources;
            }
            catch (Exception ex)
            {
                const string errorMessage = "DeletePrimaryUsers failed";
                Log.Error(errorMessage, ex);
                throw new SccmException(errorMessage, ex);
            }
        }

        /// <summary>
        /// List the primary devices of an user.
        /// </summary>
        /// <param name="uniqueUserName">The unique user name to use for the query.</param>
        /// <returns></returns>
        private ISet<string> ListPrimaryDevices(string uniqueUserName)
        {
            // Called by SetPrimaryDevices with the unique user name; it needs no WMI connection
            // because it reads only the site database.
            Log.DebugFormat("ListPrimaryDevices for User='{0}'", uniqueUserName);

            // The HashSet merges a device name found in several relation rows into one entry. Its
            // default comparer is case-sensitive, so names that differ only in case would stay
            // separate; SetPrimaryDevices compares without regard to case afterwards.
            var result = new HashSet<string>();

            try
            {
                using (var sqlConnection = new SqlConnection(sccmProxyConfig.CMConnectionString))
                {
                    sqlConnection.Open();

                    // Relations are matched by the unique user name stored in the relation table,
                    // not through a resolved user ID. The user join is a LEFT JOIN, so relations
                    // whose user is missing from v_R_User still count.
                    using (var command = CreateSqlCommand(
                        "SELECT\r\n    device.ResourceID AS DeviceID,\r\n    device.Netbios_Name0 AS DeviceName,\r\n    umr.UniqueUserName AS UserName\r\nFROM\r\n    UserMachineRelation AS umr\r\n    LEFT JOIN UserMachineTypeRelation AS umtr\r\n        ON umtr.RelationshipResourceID = umr.RelationshipResourceID\r\n    INNER JOIN v_R_System AS device\r\n        ON device.ResourceID = umr.MachineResourceID\r\n    LEFT JOIN v_R_User AS usr\r\n        ON usr.Unique_User_Name0 = umr.UniqueUserName\r\nWHERE\r\n    umr.UniqueUserName = @UniqueUserName\r\n    AND umr.RelationActive = 1 -- Relation is active\r\n    AND umtr.TypeID = 1 -- Type 1 = Primary User\r\nOPTION(RECOMPILE)"
                        , sqlConnection))
                    {
                        // The user name goes in as an explicitly typed NVarChar parameter.
                        command.Parameters.Add("@UniqueUserName", SqlDbType.NVarChar).Value = uniqueUserName;
                        using (var reader = command.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                var deviceName = reader.GetString(1);
                                result.Add(deviceName);
                            }
                        }
                    }


                }


            }
            catch (Exception ex)
            {
                // Failures are wrapped here as well, so SetPrimaryDevices receives an
                // SccmException from this step.
                var errorMessage = "ListPrimaryDevices failed.";
                Log.Error(errorMessage, ex);
                throw new SccmException(errorMessage, ex);
            }
            Log.DebugFormat("ListPrimaryDevices done. Number of Primary Devices: {0}", result.Count);
            return result;
        }

        /// <summary>
        /// Sets the devices that are are primary for the given user.
        /// </summary>
        /// <param name="userIdentifier">The identifier of the SDI user (required).</param>
        /// <param name="deviceNames">The names of the device that should be set as primary devices (required).</param>
        public void SetPrimaryDevices(UserIdentifier userIdentifier, params string[] deviceNames)
        {
            // An empty deviceNames array is valid and makes the user's current primary devices all
            // candidates for deletion.
            if (userIdentifier == null)
                throw new ArgumentNullException("userIdentifier");
            if (deviceNames == null)
                throw new ArgumentNullException("deviceNames");
            if (deviceNames.Count(x => string.IsNullOrEmpty(x)) > 0)
                throw new ArgumentException("device is null or empty");

            Log.Debug("Start SetPrimaryDevices");
            // A case-insensitive difference between requested and current primary devices: missing
            // ones are added, extra ones deleted. Example: current {PC1, PC2}, requested {pc2,
            // PC3} -> add PC3, delete PC1, leave PC2. Except also drops duplicate names. Adds run
            // first, so a failure while deleting leaves the additions in place. The helper counts
            // are ignored, and the exceptions they throw reach the caller unchanged.
            Log.DebugFormat("SetPrimaryDevices for user '{0}'", userIdentifier.UniqueUserName);

            // Get the current Devices that are primary for that user
            ISet<string> foundPrimaryDevices = ListPrimaryDevices(userIdentifier.UniqueUserName);

            // Any device that is already known to be primary for the given user is skipped.
            var devicesToAdd = deviceNames.Except(foundPrimaryDevices, StringComparer.InvariantCultureIgnoreCase).ToList();

            // Any already existing primary device that is not part of the given device list, is deleted.
            var devicesToDelete = foundPrimaryDevices.Except(deviceNames, StringComparer.InvariantCultureIgnoreCase).ToList();

            // Add primary devices
            AddPrimaryDevices(userIdentifier.UniqueUserName, devicesToAdd);

            // Delete primary devices
            DeletePrimaryDevices(userIdentifier.UniqueUserName, devicesToDelete);

            Log.Debug("End SetPrimaryDevices");
        }

        /// <summary>
        /// Add users to SCCM collection.
        /// </summary>
        /// <param name="collectionID">The ID of the collection where the users should be added (required).</param>
        /// <param name="resourceIds">The IDs of the users to add to the collection (required, minimum 1)</param>
        /// <returns>Returns true, if the users were added successfully.</returns>
        public Boolean AddUsersToCollection(string collectionID, params int[] resourceIds)
        {
            // Same pattern as AddDevicesToCollection, but users are given by resource ID. An empty
            // array gives true without any provider call.
            if (string.IsNullOrEmpty(collectionID))
                throw new ArgumentException("collectionID is null or empty");
            if (resourceIds == null)
                throw new ArgumentNullException("resourceIds");

            try
            {
                Log.Debug("AddUsersToCollection");

                bool result = false;
                OpenWqlConnection();

                IResultObject collectionObject = null;
                try{
                    // Any failure to load the collection is reported as an unknown collectionID
                    // and wrapped by the outer catch.
                    collectionObject = connection.GetInstance(String.Format("SMS_Collection.CollectionID='{0}'", collectionID));
                }
                catch(Exception)
                {
                  throw new Exception(string.Format("Unknown collectionID '{0}'", collectionID));
                } 
               
                var userIDsToAdd = new List<int>();
                // IDs that already have a direct user rule in the collection are skipped. The
                // check uses the int overload of CheckCollectionRuleExists, which looks only at
                // user rules.
                foreach (var resourceID in resourceIds)
                    if (!CheckCollectionRuleExists(collectionID, resourceID))
                        userIDsToAdd.Add(resourceID);

                if(userIDsToAdd.Count > 0)
                {

                    // Each rule is created as a clone of an embedded SMS_CollectionRuleDirect instance
                    IResultObject collectionRule = connection.CreateEmbeddedObjectInstance("SMS_CollectionRuleDirect");
                    var collectionRulesList = new List<IResultObject>();
                    foreach (var resourceID in userIDsToAdd)
                    {
                        IResultObject newCollectionRule = (IResultObject)collectionRule.Clone();
                        // SMS_R_User makes these user rules. The IDs are used as given, without
                        // checking that such users exist.
                        newCollectionRule["ResourceClassName"].StringValue = "SMS_R_User";
                        newCollectionRule["ResourceID"].IntegerValue = resourceID;

                        collectionRulesList.Add(newCollectionRule);
                    }

                    var methodParameters = new Dictionary<string, object>();
                    methodParameters.Add("collectionRules", collectionRulesList);
                    // All rules go in one AddMembershipRules call; ReturnValue 0 maps to true.
                    result = collectionObject.ExecuteMethod("AddMembershipRules", methodParameters)["ReturnValue"].IntegerValue == 0;
                }
                else
                    result = true;

                
                Log.Debug("AddUsersToCollection done");
                return result;
            }
            catch (Exception ex)
            {
                const string errorMessage = "AddUsersToCollection failed";
                Log.Error(errorMessage, ex);
                throw new SccmException(errorMessage, ex);
            }
        }

        /// <summary>
        /// Deletes users from SCCM collection.
        /// </summary>
        /// <param name="collectionID">The ID of the collection where the devices should be added (required).</param>
        /// <param name="resourceIDs">The resource IDs of the users to delete (required).</param>
        /// <returns>Returns true, if the users were deleted successfully.</returns>
        public Boolean DeleteUsersFromCollection(string collectionID, params int[] resourceIDs)
        {
            // An empty resourceIDs array is valid and gives true without any provider call.
            if (string.IsNullOrEmpty(collectionID))
                throw new ArgumentException("collectionID is null or empty");
            if (resourceIDs == null)
                throw new ArgumentNullException("resourceIDs");

            try
            {
                Log.Debug("DeleteUsersFromCollection");


                bool result = false;
                OpenWqlConnection();

                IResultObject collectionObject = null;
                try{
                    // Any failure to load the collection is reported as an unknown collectionID
                    // and wrapped by the outer catch.
                    collectionObject = connection.GetInstance(String.Format("SMS_Collection.CollectionID='{0}'", collectionID));
                }
                catch(Exception)
                {
                  throw new Exception(string.Format("Unknown collectionID '{0}'", collectionID));
                } 
               var userIDsToDelete = new List<int>();
                // Only IDs that currently have a direct user rule in the collection are removed;
                // the others are skipped instead of failing the call.
                foreach (var resourceID in resourceIDs)
                    if (CheckCollectionRuleExists(collectionID, resourceID))
                        userIDsToDelete.Add(resourceID);

                if(userIDsToDelete.Count > 0)
                {
                    // Each rule is created as a clone of an embedded SMS_CollectionRuleDirect instance
                    IResultObject collectionRule = connection.CreateEmbeddedObjectInstance("SMS_CollectionRuleDirect");
                    var collectionRulesList = new List<IResultObject>();

                    foreach (var resourceID in userIDsToDelete)
                    {
                        IResultObject newCollectionRule = (IResultObject)collectionRule.Clone();
                        newCollectionRule["ResourceClassName"].StringValue = "SMS_R_User";
                        newCollectionRule["ResourceID"].IntegerValue = resourceID;

                        collectionRulesList.Add(newCollectionRule);
                    }
                  
                    var methodParameters = new Dictionary<string, object>();
                    methodParameters.Add("collectionRules", collectionRulesList);
                    // One DeleteMembershipRules call for all collected user rules; ReturnValue 0
                    // maps to true.
                    result = collectionObject.ExecuteMethod("DeleteMembershipRules", methodParameters)["ReturnValue"].IntegerValue == 0;
                }
                else
                    result = true;

                Log.Debug("DeleteUsersFromCollection done");
                return result;
            }
            catch (Exception ex)
            {
                const string errorMessage = "DeleteUsersFromCollection failed";
                Log.Error(errorMessage, ex);
                throw new SccmException(errorMessage, ex);
            }
        }
        #endregion VelvenorSccm Public Methods
        #endregion Public Types, and Members

        #region Private Types, and Members

        #region Private Static Methods

        /// <summary>
        /// Maps a classification name from the database to the enum by removing every space and
        /// parsing without regard to case. Example: 'Security Updates' becomes 'SecurityUpdates',
        /// which parses if the enum has a member of that name in any casing. Null, empty or
        /// unmatched text gives Unknown. Enum.TryParse also accepts numeric text, which parses even
        /// to a value with no named member.
        /// </summary>
        private static WindowsUpdateDataClassification CreateWindowsUpdateDataClassification(string classificationName)
        {
            if (!string.IsNullOrEmpty(classificationName))
            {
                var classification = WindowsUpdateDataClassification.Unknown;
                if (Enum.TryParse(classificationName.Replace(" ", string.Empty), true, out classification))
                {
                    return classification;
                }
            }

            return WindowsUpdateDataClassification.Unknown;
        }

        /// <summary>
        /// When the record holds MAC addresses, the given MAC must be one of them, compared without
        /// regard to case; when it holds none, the given MAC must be null or empty. Example: stored
        /// {AA-BB-CC-DD-EE-FF}, given aa-bb-cc-dd-ee-ff -&gt; match; stored {} with any given MAC
        /// -&gt; no match. Separators must be written the same way, since only text is compared.
        /// </summary>
        private static bool MACAddressIsMatched(string macAddress, string[] macAddressesFound)
        {
            return (macAddressesFound.Length > 0) ? macAddressesFound.Contains(macAddress, StringComparer.InvariantCultureIgnoreCase) : string.IsNullOrEmpty(macAddress);
        }

        /// <summary>
        /// Maps one row of either ListSoftwareDeploymentDetailStates query by column position, from
        /// 0 AssignmentID to 10 IsLastStatusFromLatestRevision. Columns 0 to 7 are read without
        /// NULL checks; state, status time and revision flag become null when the database returns
        /// NULL.
        /// </summary>
        private static SoftwareDeploymentDetailStateItem CreateSoftwareDeploymentDetailState(SqlDataReader reader)
        {
            var item = new SoftwareDeploymentDetailStateItem()
            {
                AssignmentID = reader.GetInt32(0),
                ApplicationName = reader.GetString(1),
                ApplicationModelName = reader.GetString(2),
                DeploymentAction = reader.GetInt32(3),
                DeploymentIntent = reader.GetInt32(4),
                CollectionName = reader.GetString(5),
                CollectionID = reader.GetString(6),
                CollectionRelationType = reader.GetInt32(7),
                ApplicationEnforcementState = !reader.IsDBNull(8) ? new Nullable<short>(reader.GetInt16(8)) : new Nullable<short>(),
                LastStatusTime = !reader.IsDBNull(9) ? new Nullable<DateTime>(reader.GetDateTime(9)) : new Nullable<DateTime>(),
                IsLastStatusFromLatestRevision = !reader.IsDBNull(10) ? new Nullable<bool>(reader.GetBoolean(10)) : new Nullable<bool>()
            };

            // A state description is looked up only when a state exists, through
            // Localization.GetStateMessage with 1702 and the 'en-us' culture as fixed arguments;
            // without a state the description is left unset.
            if (item.ApplicationEnforcementState.HasValue)
            {
                item.ApplicationEnforcementStateDescription = Localization.GetStateMessage(1702, (int)item.ApplicationEnforcementState.Value, "en-us");
            }

            return item;
        }

        /// <summary>
        /// Maps one row of ListSoftwareDeploymentDTStates by position, fifteen columns in all.
        /// Every column is treated as optional and becomes null when the database returns NULL.
        /// </summary>
        private static SoftwareDeploymentDTStateItem CreateSoftwareDeploymentDTState(SqlDataReader reader)
        {
            // The exit code is read as INT64 from the database and converted to INT32
            int exitCode = 0;
            if (!reader.IsDBNull(5))
            {
                // GetInt64 is used because the exit code column arrives as a 64-bit value.
                // Values above int.MaxValue, such as HRESULTs stored unsigned, keep their 32-bit
                // pattern and become the matching negative Int32.
                exitCode = unchecked((int)reader.GetInt64(5));
            }

            // The enforcement state is read as Int32 and narrowed to short, matching the nullable
            // short of the item.
            var item = new SoftwareDeploymentDTStateItem()
            {
                DeploymentTypeName = reader.IsDBNull(0) ? null : reader.GetString(0),
                DeploymentTypeModelName = reader.IsDBNull(1) ? null : reader.GetString(1),
                DeploymentTypeEnforcementState = !reader.IsDBNull(2) ? new Nullable<short>((short)reader.GetInt32(2)) : new Nullable<short>(),
                LastStatusTime = !reader.IsDBNull(3) ? new Nullable<DateTime>(reader.GetDateTime(3)) : new Nullable<DateTime>(),
                IsLastStatusFromLatestRevision = !reader.IsDBNull(4) ? new Nullable<bool>(reader.GetBoolean(4)) : new Nullable<bool>(),
                ExitCode = !reader.IsDBNull(5) ? new Nullable<int>(exitCode) : new Nullable<int>(),
                ExitCodeDTType = reader.IsDBNull(6) ? null : reader.GetString(6),
                ExitCodeDTName = reader.IsDBNull(7) ? null : reader.GetString(7),
                ExitCodeDTDescription = reader.IsDBNull(8) ? null : reader.GetString(8),
                RequirementType = !reader.IsDBNull(9) ? new Nullable<int>(reader.GetInt32(9)) : new Nullable<int>(),
                RequirementRuleName = reader.IsDBNull(10) ? null : reader.GetString(10),
                RequirementApplicationName = reader.IsDBNull(11) ? null : reader.GetString(11),
                RequirementApplicationModelName = reader.IsDBNull(12) ? null : reader.GetString(12),
                RequirementDeploymentTypeName = reader.IsDBNull(13) ? null : reader.GetString(13),
                RequirementDeploymentTypeModelName = reader.IsDBNull(14) ? null : reader.GetString(14)
            };

            // Descriptions are added only for present values: the state through GetStateMessage
            // with the same fixed arguments as the detail items, the exit code through
            // GetErrorMessage on its decimal text, so 4294967295 from the database becomes -1 and
            // is looked up as '-1'.
            if (item.DeploymentTypeEnforcementState.HasValue)
            {
                item.DeploymentTypeEnforcementStateDescription = Localization.GetStateMessage(1702, (int)item.DeploymentTypeEnforcementState.Value, "en-us");
            }
            if (item.ExitCode.HasValue)
            {
                item.ExitCodeDescription = Localization.GetErrorMessage(item.ExitCode.ToString(), "en-us");
            }

            return item;
        }

        /// <summary>
        /// The nested conditional works like this: stored GUID present and a GUID given -&gt; equal
        /// after parsing the stored text; stored present but none given -&gt; false; stored empty
        /// -&gt; true only when none is given. Example: stored '' with null -&gt; true; stored
        /// valid GUID with null -&gt; false. Parsing uses new Guid, so a malformed stored string
        /// throws FormatException.
        /// </summary>
        private static bool SMBiosGuidIsMatched(Guid? smBiosGuid, string smBiosGuidFound)
        {
            return !string.IsNullOrEmpty(smBiosGuidFound) ? smBiosGuid.HasValue ? new Guid(smBiosGuidFound).Equals(smBiosGuid.Value) : false : !smBiosGuid.HasValue;
        }

        #endregion Private Static Methods

        #region Private Methods Functions
        /// <summary>
        /// Looks for a direct rule (RuleType 1) for a device (ArchitectureKey 5, per the query's
        /// legend) in the collection whose SiteID equals collectionID, matched by the rule's stored
        /// name. True if any row exists. Each call opens its own SQL connection, and exceptions go
        /// to the calling method's catch.
        /// </summary>
        private bool CheckCollectionRuleExists(string collectionID, string deviceName)
        {
            using (var sqlConnection = new SqlConnection(sccmProxyConfig.CMConnectionString))
            {
                sqlConnection.Open();

                string queryString = @"SELECT
                                           c.SiteID AS CollectionID,
                                           r.MachineID AS DeviceID,
                                           r.QueryName AS DeviceName
                                       FROM
                                           Collection_Rules AS r
                                           LEFT JOIN
                                           Collections_G AS c
                                               ON c.CollectionID = r.CollectionID
                                       WHERE
                                           RuleType = 1 -- Direct
                                           AND
                                           ArchitectureKey = 5 -- 5 = Device / 4 = User / 3 = UserGroup
                                           AND
                                           c.SiteID=@collectionID
                                           AND
                                           r.QueryName=@deviceName";

                using (var command = CreateSqlCommand(queryString, sqlConnection))
                {
                    command.Parameters.Add(new SqlParameter("collectionID", collectionID));
                    command.Parameters.Add(new SqlParameter("deviceName", deviceName));

                    using (var reader = command.ExecuteReader())
                    {
                        // Only the presence of rows is checked; no column is read.
                        return reader.HasRows;
                    }
                }
            }
        }
        /// <summary>
        /// Same as the name overload but for user rules (ArchitectureKey 4), with the rule's
        /// MachineID column compared with the given resource ID.
        /// </summary>
        private bool CheckCollectionRuleExists(string collectionID, int resourceID)
        {
            using (var sqlConnection = new SqlConnection(sccmProxyConfig.CMConnectionString))
            {
                sqlConnection.Open();

                string queryString = @"SELECT
                                           c.SiteID AS CollectionID,
                                           r.MachineID AS DeviceID,
                                           r.QueryName AS DeviceName
                                       FROM
                                           Collection_Rules AS r
                                           LEFT JOIN
                                           Collections_G AS c
                                               ON c.CollectionID = r.CollectionID
                                       WHERE
                                           RuleType = 1 -- Direct
                                           AND
                                           ArchitectureKey = 4 -- 5 = Device / 4 = User / 3 = UserGroup
                                           AND
                                           c.SiteID=@collectionID
                                           AND
                                           r.MachineID=@resourceID";

                using (var command = CreateSqlCommand(queryString, sqlConnection))
                {
                    command.Parameters.Add(new SqlParameter("collectionID", collectionID));
                    command.Parameters.Add("@resourceID", SqlDbType.Int).Value = resourceID;

                    using (var reader = command.ExecuteReader())
                    {
                        // Only the presence of rows is checked; no column is read.
                        return reader.HasRows;
                    }
                }
            }
        }
        /// <summary>
        /// With disposing true, closes and drops the WMI connection, clears the named values and
        /// drops the status viewer helper; with false, as from the finalizer, only the flag is set.
        /// The flag makes every later call do nothing.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                if (disposing)
                {
                    if (this.connection != null)
                    {
                        // Close runs before the reference is cleared. From here on
                        // OpenWqlConnection cannot reconnect, since connected is false and
                        // connection is null.
                        this.connection.Close();
                        this.connection = null;
                    }

                    if (this.namedValues != null)
                    {
                        this.namedValues.Clear();
                        this.namedValues = null;
                    }

                    if (statusViewerManager != null)
                        statusViewerManager = null;

                    // connected is reset so the flag agrees with the cleared connection.
                    connected = false;
                }

                this.disposed = true;
            }
        }

        /// <summary>
        /// Returns the highest ResourceID among system records with exactly this NetBIOS name, or
        /// -1. Every failure maps to -1: no matching row, SQL errors and connection failures alike,
        /// so callers treat any value &lt;= 0 as an unknown device. Example: records 101 and 205
        /// named PC01 -&gt; 205.
        /// </summary>
        private int GetDeviceResourceID(string deviceName)
        {
            try
            {
                using (var sqlConnection = new SqlConnection(sccmProxyConfig.CMConnectionString))
                {
                    sqlConnection.Open();

                    string queryString = @"DECLARE @pDeviceName NVARCHAR(MAX)
                                           SET @pDeviceName = @deviceName

                                           --------------------------------------------------------------------------------------------------
                                           -- Get latest device resource ID
                                           --------------------------------------------------------------------------------------------------

                                           SELECT
                                               tmpDevice.DeviceID
                                           FROM
                                               (
                                                   SELECT
                                                       device.ResourceID AS DeviceID,
                                                       ROW_NUMBER() OVER
                                                       (
                                                           PARTITION BY
                                                               device.Netbios_Name0
                                                           ORDER BY
                                                               device.ResourceID DESC
                                                       ) AS OrderNo
                                                   FROM
                                                       v_R_System AS device
                                                   WHERE
                                                       device.Netbios_Name0 = @pDeviceName
                                               ) AS tmpDevice
                                           WHERE
                                               tmpDevice.OrderNo = 1";

                    using (var command = CreateSqlCommand(queryString, sqlConnection))
                    {
                        command.Parameters.Add(new SqlParameter("deviceName", deviceName));

                        using (var reader = command.ExecuteReader())
                        {
                            // The result of Read is ignored; with no row the GetInt32 that follows
                            // throws, and the catch returns -1.
                            reader.Read();
                            return reader.GetInt32(0);
                        }
                    }
                }
            }
            catch
            {
                // Every exception is swallowed here, so a broken database connection looks the
                // same to callers as an unknown name.
                return -1;
            }
        }

        private void OpenWqlConnection()
        {
            // lock(this) keeps concurrent callers from connecting twice; after a successful
            // connect every later call returns at the check below.
            lock (this)
            {
                if (this.connected)
                    return;

                try
                {
                    // If the local host name equals the configured host name without regard to
                    // case, the connection is made without credentials. Otherwise the configured
                    // user name and password are used when a user name is set, else again without
                    // credentials. Example: local name cmsite01 and configured CMSITE01 -> local
                    // branch. The names are compared as whole text, so any extra suffix on either
                    // side counts as a different host.
                    string v_Server = this.sccmProxyConfig.CMWmiHostName;

                    // When running on the server itself, connect without credentials
                    if (Dns.GetHostName().ToUpper() == v_Server.ToUpper())
                        this.connected = this.connection.Connect(v_Server);
                    else if (!string.IsNullOrEmpty(this.sccmProxyConfig.CMWmiUserName))
                        this.connected = this.connection.Connect(v_Server, this.sccmProxyConfig.CMWmiUserName, this.sccmProxyConfig.CMWmiPassword);
                    else
                        this.connected = this.connection.Connect(v_Server);
                }
                catch (Exception)
                {
                    // A failed connect leaves connected false and rethrows, so the next call tries
                    // again. A Connect that returns false without throwing also leaves connected
                    // false.
                    this.connected = false;
                    throw;
                }
            }
        }

        /// <summary>
        /// Loads the SMS_MachineSettings instance for a device through WQL, or returns null when
        /// none exists. Only the first result is used, and the ID is written into the query text as
        /// a number in quotes.
        /// </summary>
        private IResultObject GetMachineSetting(int deviceResourceID)
        {
            IResultObject machineSettingObj = null;
            IResultObject machineSettingCollection = connection.QueryProcessor.ExecuteQuery(
                String.Format("SELECT * FROM SMS_MachineSettings WHERE ResourceId = '{0}'", deviceResourceID));

            // A null query result and an empty result both lead to the null return.
            if (machineSettingCollection != null)
            {
                foreach (IResultObject machineSettingItem in machineSettingCollection)
                {
                    // Get the full instance values
                    machineSettingItem.Get();
                    machineSettingObj = machineSettingItem;
                    break;
                }
            }

            return machineSettingObj;
        }

        /// <summary>
        /// Read-modify-write of the device's MachineVariables array. Nothing happens when both
        /// lists are null or empty. With an existing settings instance, requested variables are
        /// updated or added and then deletions applied; without one, a new instance is created only
        /// when there is something to add.
        /// </summary>
        private void UpdateDeviceVariables(int deviceResourceID, IEnumerable<DeviceVariableItem> deviceVariableItems, IEnumerable<string> deviceVariablesToDelete)
        {
            if ((deviceVariableItems != null && deviceVariableItems.Any()) || (deviceVariablesToDelete != null && deviceVariablesToDelete.Any()))
            {
                using (IResultObject machineSettingObj = this.GetMachineSetting(deviceResourceID))
                {
                    if (machineSettingObj != null)
                    {
                        // Changes to this list reach the server only through SetArrayItems and Put
                        // below.
                        var machineVariables = machineSettingObj.GetArrayItems("MachineVariables");

                        if (deviceVariableItems != null && deviceVariableItems.Any())
                        {
                            // A working list of requested variables; each one that matches an
                            // existing variable is removed from it, so what remains afterwards are
                            // the new variables.
                            var deviceVariableItems1 = deviceVariableItems.ToList();

                            foreach (var machineVariable in machineVariables)
                            {
                                string machineVariableName = machineVariable["Name"].StringValue;
                                // Names match without regard to case, and the existing variable
                                // takes the requested spelling. SingleOrDefault throws if two
                                // requested items share a name ignoring case, which aborts the
                                // whole update before anything is written.
                                var dvi = deviceVariableItems1.SingleOrDefault(x => x.Name.Equals(machineVariableName, StringComparison.InvariantCultureIgnoreCase));
                                if (dvi != null)
                                {
                                    machineVariable["Name"].StringValue = dvi.Name;
                                    machineVariable["Value"].StringValue = dvi.Value;
                                    // Every variable written here, updated or new, is stored
                                    // unmasked.
                                    machineVariable["IsMasked"].BooleanValue = false;
                                    deviceVariableItems1.Remove(dvi);
                                }
                            }

                            // Remaining requests are appended as new SMS_MachineVariable objects.
                            // Example: existing {OSDComputerName, Role}, requested {role=Web,
                            // Site=A} -> Role updated to Web, Site added, OSDComputerName left as
                            // it is.
                            foreach (var dvi in deviceVariableItems1)
                            {
                                IResultObject newMachineVariable = connection.CreateEmbeddedObjectInstance("SMS_MachineVariable");
                                newMachineVariable["Name"].StringValue = dvi.Name;
                                newMachineVariable["Value"].StringValue = dvi.Value;
                                newMachineVariable["IsMasked"].BooleanValue = false;
                                machineVariables.Add(newMachineVariable);
                            }
                        }

                        // Deletions run after updates and additions, so a name in both lists ends
                        // up removed. Names compare without regard to case.
                        if (deviceVariablesToDelete != null && deviceVariablesToDelete.Any())
                        {
                            machineVariables.RemoveAll(x => deviceVariablesToDelete.Contains(x["Name"].StringValue, StringComparer.InvariantCultureIgnoreCase));
                        }

                        // The whole array is written back with Put; the variable objects are then
                        // disposed and the list cleared.
                        machineSettingObj.SetArrayItems("MachineVariables", machineVariables);
                        machineSettingObj.Put();
                        machineVariables.ForEach(x => x.Dispose());
                        machineVariables.Clear();
                    }
                    else if (deviceVariableItems != null && deviceVariableItems.Any())
                    {
                        // No settings instance exists yet, so one is created only because there
                        // are variables to add. A call with deletions only and no settings
                        // instance does nothing.
                        using (IResultObject newmachineSettingObj = connection.CreateInstance("SMS_MachineSettings"))
                        {
                            newmachineSettingObj["ResourceID"].IntegerValue = deviceResourceID;
                            // The new instance takes its site code from the named values filled
                            // when the WMI connection was opened, and LocaleID 1033 as given.
                            newmachineSettingObj["SourceSite"].StringValue = namedValues["ConnectedSiteCode"].ToString();
                            newmachineSettingObj["LocaleID"].IntegerValue = 1033;

                            var newMachineVariables = new List<IResultObject>();
                            foreach (var dvi in deviceVariableItems)
                            {
                                IResultObject newMachineVar = connection.CreateEmbeddedObjectInstance("SMS_MachineVariable");
                                newMachineVar["Name"].StringValue = dvi.Name;
                                newMachineVar["Value"].StringValue = dvi.Value;
                                newMachineVar["IsMasked"].BooleanValue = false;
                                newMachineVariables.Add(newMachineVar);
                            }
                            // The new variables are written in one Put together with the new
                            // settings instance, then disposed.
                            newmachineSettingObj.SetArrayItems("MachineVariables", newMachineVariables);
                            newmachineSettingObj.Put();
                            newMachineVariables.ForEach(x => x.Dispose());
                            newMachineVariables.Clear();
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Creates an SqlCommand object.
        /// </summary>
        /// <param name="cmdText">The string to use as the text of the command to be created.</param>
        /// <param name="connection">The SqlConnection to use for the created command.</param>
        /// <returns>Returns the SqlCommand object.</returns>
        private SqlCommand CreateSqlCommand(string cmdText, SqlConnection connection)
        {
            // The configured timeout is applied only when set; otherwise SqlCommand keeps its
            // default of 30 seconds.
            var result = new SqlCommand(cmdText, connection);
            if (sccmProxyConfig.CMCommandTimeout.HasValue == true)
                result.CommandTimeout = sccmProxyConfig.CMCommandTimeout.Value;
            return result;
        }
        /// <summary>
        /// Creates a primary relation between the user and each named device and counts successes.
        /// An empty list makes no WMI call. An unknown device throws SccmException part way, after
        /// earlier devices have already been handled.
        /// </summary>
        private int AddPrimaryDevices(string userName, ICollection<string> deviceNames)
        {
            int numberAddedResources = 0;

            if (deviceNames.Count > 0)
            {
                OpenWqlConnection();

                foreach (var deviceName in deviceNames)
                {
                    int resourceID = GetDeviceResourceID(deviceName);
                    if (resourceID <= 0) // Device does not exist
                    {
                        throw new SccmException(string.Format("Unknown deviceName '{0}'", deviceName));
                    }
                    if (AddUserDeviceRelation(resourceID, userName))
                        numberAddedResources++;
                }
            }

            return numberAddedResources;
        }

        /// <summary>
        /// Removes the primary relation between the user and each named device and sums the
        /// removals. An empty list makes no WMI call, and an unknown device throws SccmException
        /// after earlier devices have already been handled.
        /// </summary>
        private int DeletePrimaryDevices(string userName, ICollection<string> deviceNames)
        {
            int numberDeletedResources = 0;

            if (deviceNames.Count > 0)
            {
                OpenWqlConnection();

                foreach (var deviceName in deviceNames)
                {
                    int resourceID = GetDeviceResourceID(deviceName);

                    if (resourceID <= 0) // Device does not exist
                    {
                        throw new SccmException(string.Format("Unknown deviceName '{0}'", deviceName));
                    }

                    numberDeletedResources += DeleteUserDeviceRelation(resourceID, userName);
                }
            }

            return numberDeletedResources;
        }

        /// <summary>
        /// Calls the static CreateRelationShip method of SMS_UserMachineRelationShip for one device
        /// and one user; true when ReturnValue is 0. It opens the WMI connection itself, which
        /// returns at once when a caller already has.
        /// </summary>
        private bool AddUserDeviceRelation(int deviceResourceID, string userName)
        {
            bool result = false;

            var methodParameters = new Dictionary<string, object>();
            methodParameters.Add("MachineResourceID", deviceResourceID);
            methodParameters.Add("SourceID", 2); // 2 = Manual
            methodParameters.Add("TypeID", 1); // 1 = Primary
            // The user name goes to the provider exactly as given, without escaping, since it
            // travels as a method parameter rather than inside query text.
            methodParameters.Add("UserAccountName", userName); // UserName in the domain form Domainname\Username

            OpenWqlConnection();

            using (IResultObject outParams = connection.ExecuteMethod("SMS_UserMachineRelationShip", "CreateRelationShip", methodParameters))
            {
                result = (outParams["ReturnValue"].IntegerValue == 0);
            }

            return result;
        }

        /// <summary>
        /// Returns how many matching relationship instances had type 1 removed, counting only calls
        /// that returned 0.
        /// </summary>
        private int DeleteUserDeviceRelation(int deviceResourceID, string userName)
        {
            int result = 0;

            /* Query for the existing relation of user and device, then use the SMS_UserMachineRelationship.RemoveType method
             * to delete the user -> device relation. If there is no existing relation, nothing is removed and no error is raised.
             */
            var deleteString = string.Format("SELECT * FROM SMS_UserMachineRelationShip WHERE UniqueUserName='{0}' AND ResourceId={1}", userName.Replace(@"\", @"\\").Replace("'", @"\'"), deviceResourceID);

            using (IResultObject userRelationship = connection.QueryProcessor.ExecuteQuery(deleteString))
            {
                // Each matching relationship is handled on its own, so duplicate instances are
                // each counted; no match gives 0 and no error.
                foreach (var userRelationshipItem in userRelationship)
                {
                    var methodParameters = new Dictionary<string, object>();
                    methodParameters.Add("TypeID", 1); // 1 = Primary/User relation

                    using (IResultObject outParams = userRelationshipItem.ExecuteMethod("RemoveType", methodParameters))
                    {
                        // A non-zero ReturnValue neither throws nor counts; that instance is
                        // simply not added to the result.
                        if (outParams["ReturnValue"].IntegerValue == 0)
                        {
                            result++;
                        }
                    }
                }
            }

            return result;
        }

        #endregion Private Methods Functions

        
        #endregion Private Types, and Members
    }
}
