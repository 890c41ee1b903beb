// Stand-in for an SCCM site as seen through the SMS Provider (SCCM itself can't be had here): a small
// in-memory store of instances (SMS_R_System, SMS_Collection, SMS_MachineSettings,
// SMS_UserMachineRelationship ...) and the site methods the Sccm project calls, so that what is written can be read back.
// With the appSetting SccmSiteFile, every server name is one site, written to that file after each
// change, where the site database stand-in (stubs/SqlServerStandIn) reads it. The users a relationship
// names are kept as SMS_R_User resources (user discovery can't run here).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;

namespace Microsoft.ConfigurationManagement.ManagementProvider.WqlQueryEngine
{
    internal sealed class SmsSite
    {
        private const string ClassProperty = "__CLASS";

        private static readonly Dictionary<string, SmsSite> sites = new Dictionary<string, SmsSite>(StringComparer.OrdinalIgnoreCase);

        // Key property of each class that is stored as instances.
        private static readonly Dictionary<string, string> keyProperties = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "SMS_R_System", "ResourceID" },
            { "SMS_Collection", "CollectionID" },
            { "SMS_MachineSettings", "ResourceID" },
            { "SMS_UserMachineRelationship", "RelationshipResourceID" },
        };

        // Properties a query result leaves out until the instance is loaded in full with Get.
        private static readonly Dictionary<string, string[]> lazyProperties = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase)
        {
            { "SMS_Collection", new[] { "CollectionRules" } },
            { "SMS_MachineSettings", new[] { "MachineVariables" } },
        };

        private readonly object syncRoot = new object();
        private readonly List<Dictionary<string, object>> instances = new List<Dictionary<string, object>>();
        private readonly string file;
        private int nextResourceID = 16777216;
        private int nextUserResourceID = 2063597568;
        private int nextRelationshipID = 1;

        private SmsSite(string file)
        {
            this.file = file;
            // Fixed site code, name, version and build number in this stub; a real site reports
            // its own values through SMS_Site.
            SiteCode = "ZV1";
            SiteName = "Stand-in site";
            Version = "5.00.9088.1000";
            BuildNumber = "9088";

            AddCollection("SMS00001", "All Systems", 2);
            AddCollection("SMS00002", "All Users", 1);
            Save();
        }

        public string SiteCode { get; private set; }

        public string SiteName { get; private set; }

        public string Version { get; private set; }

        public string BuildNumber { get; private set; }

        /// <summary>
        /// The site of a server, made on first use; with SccmSiteFile the one site of that file.
        /// </summary>
        public static SmsSite Get(string serverName)
        {
            var file = ConfigurationManager.AppSettings["SccmSiteFile"];
            if (!string.IsNullOrEmpty(file))
                file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, file);
            lock (sites)
            {
                SmsSite site;
                if (!sites.TryGetValue(file ?? serverName, out site))
                {
                    site = new SmsSite(file);
                    sites.Add(file ?? serverName, site);
                }
                return site;
            }
        }

        internal static Dictionary<string, object> NewObject(string className)
        {
            var values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            values[ClassProperty] = className;
            return values;
        }

        internal static string ClassOf(Dictionary<string, object> values)
        {
            object className;
            return values.TryGetValue(ClassProperty, out className) ? (string)className : null;
        }

        /// <summary>
        /// Deep copy: embedded objects and arrays are not shared.
        /// </summary>
        internal static Dictionary<string, object> Copy(Dictionary<string, object> values)
        {
            var copy = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            foreach (var item in values)
            {
                if (item.Value is IEnumerable<Dictionary<string, object>>)
                    copy[item.Key] = ((IEnumerable<Dictionary<string, object>>)item.Value).Select(Copy).ToList();
                else if (item.Value is Array)
                    copy[item.Key] = ((Array)item.Value).Clone();
                else
                    copy[item.Key] = item.Value;
            }
            return copy;
        }

        internal List<Dictionary<string, object>> Select(string className, IEnumerable<KeyValuePair<string, string>> conditions, bool full)
        {
            lock (syncRoot)
            {
                var result = new List<Dictionary<string, object>>();
                foreach (var instance in instances.Where(x => IsClass(x, className) && conditions.All(c => Matches(x, c.Key, c.Value))))
                {
                    var copy = Copy(instance);
                    string[] lazy;
                    if (!full && lazyProperties.TryGetValue(className, out lazy))
                        foreach (var name in lazy)
                            copy.Remove(name);
                    result.Add(copy);
                }
                return result;
            }
        }

        internal Dictionary<string, object> Reload(Dictionary<string, object> values)
        {
            lock (syncRoot)
            {
                return Copy(Find(values));
            }
        }

        internal void Put(Dictionary<string, object> values)
        {
            lock (syncRoot)
            {
                var className = ClassOf(values);
                string key;
                if (className == null || !keyProperties.TryGetValue(className, out key) || !values.ContainsKey(key))
                    throw new InvalidOperationException(string.Format("Instance of '{0}' can't be written", className));

                var stored = instances.FirstOrDefault(x => IsClass(x, className) && Matches(x, key, Convert.ToString(values[key], CultureInfo.InvariantCulture)));
                if (stored == null)
                    instances.Add(Copy(values));
                else
                    foreach (var item in Copy(values))
                        stored[item.Key] = item.Value;
                Save();
            }
        }

        internal void Delete(Dictionary<string, object> values)
        {
            lock (syncRoot)
            {
                instances.Remove(Find(values));
                Save();
            }
        }

        internal Dictionary<string, object> ExecuteMethod(string className, string methodName, Dictionary<string, object> instance, Dictionary<string, object> parameters)
        {
            lock (syncRoot)
            {
                var outParams = NewObject("__PARAMETERS");
                switch ((className + "." + methodName).ToUpperInvariant())
                {
                    case "SMS_SITE.IMPORTMACHINEENTRY":
                        ImportMachineEntry(parameters, outParams);
                        break;
                    case "SMS_COLLECTION.ADDMEMBERSHIPRULES":
                        outParams["ReturnValue"] = ChangeMembershipRules(instance, parameters, true);
                        break;
                    case "SMS_COLLECTION.DELETEMEMBERSHIPRULES":
                        outParams["ReturnValue"] = ChangeMembershipRules(instance, parameters, false);
                        break;
                    // Only checks that the collection exists, since Find throws otherwise, and
                    // returns 0. The real SMS_Collection.RequestRefresh starts a new evaluation of
                    // the collection's members, which never happens here, and no rule change here
                    // updates any membership either.
                    case "SMS_COLLECTION.REQUESTREFRESH":
                        Find(instance);
                        outParams["ReturnValue"] = 0;
                        break;
                    // Sets StatusCode to 0 when every ID names a stored SMS_R_System and to 1
                    // otherwise, but clears nothing, unlike the real method, which resets the
                    // machines' last PXE deployment state.
                    case "SMS_COLLECTION.CLEARLASTNBSADVFORMACHINES":
                        var resourceIDs = ((IEnumerable)parameters["ResourceIDs"]).Cast<object>();
                        outParams["StatusCode"] = resourceIDs.All(x => FindResource(Convert.ToInt32(x)) != null) ? 0 : 1;
                        break;
                    case "SMS_USERMACHINERELATIONSHIP.CREATERELATIONSHIP":
                        outParams["ReturnValue"] = CreateRelationship(parameters);
                        break;
                    case "SMS_USERMACHINERELATIONSHIP.REMOVETYPE":
                        outParams["ReturnValue"] = RemoveRelationshipType(instance, Convert.ToInt32(parameters["TypeID"]));
                        break;
                    default:
                        throw new NotSupportedException(string.Format("Method '{0}.{1}' not supported", className, methodName));
                }
                Save();
                return outParams;
            }
        }

        /// <summary>
        /// A record matches by name, MAC address or SMBIOS GUID. An existing record is kept unless
        /// OverwriteExistingRecord is set; otherwise a new resource is made.
        /// </summary>
        private void ImportMachineEntry(Dictionary<string, object> parameters, Dictionary<string, object> outParams)
        {
            var name = (string)parameters["NetbiosName"];
            var macAddress = parameters.ContainsKey("MACAddress") ? (string)parameters["MACAddress"] : null;
            var smBiosGuid = parameters.ContainsKey("SMBIOSGUID") ? (string)parameters["SMBIOSGUID"] : null;
            var overwrite = parameters.ContainsKey("OverwriteExistingRecord") && Convert.ToBoolean(parameters["OverwriteExistingRecord"]);

            var existing = instances.FirstOrDefault(x => IsClass(x, "SMS_R_System") &&
                (string.Equals((string)x["NetbiosName"], name, StringComparison.OrdinalIgnoreCase) ||
                 (!string.IsNullOrEmpty(macAddress) && ((string[])x["MACAddresses"]).Contains(macAddress, StringComparer.OrdinalIgnoreCase)) ||
                 (!string.IsNullOrEmpty(smBiosGuid) && !string.IsNullOrEmpty((string)x["SMBIOSGUID"]) && new Guid((string)x["SMBIOSGUID"]) == new Guid(smBiosGuid))));

            var resource = existing;
            if (existing == null || overwrite)
            {
                if (resource == null)
                {
                    resource = NewObject("SMS_R_System");
                    resource["ResourceID"] = nextResourceID++;
                    resource["ResourceType"] = 5;
                    instances.Add(resource);
                }
                resource["Name"] = name;
                resource["NetbiosName"] = name;
                resource["MACAddresses"] = string.IsNullOrEmpty(macAddress) ? new string[0] : new[] { macAddress };
                resource["SMBIOSGUID"] = string.IsNullOrEmpty(smBiosGuid) ? null : smBiosGuid.ToUpperInvariant();
            }

            outParams["MachineExists"] = existing != null;
            outParams["ResourceID"] = resource["ResourceID"];
            outParams["ReturnValue"] = 0;
        }

        private int ChangeMembershipRules(Dictionary<string, object> collection, Dictionary<string, object> parameters, bool add)
        {
            var stored = Find(collection);
            var rules = stored.ContainsKey("CollectionRules") ? ((IEnumerable<Dictionary<string, object>>)stored["CollectionRules"]).ToList() : new List<Dictionary<string, object>>();

            foreach (var rule in (IEnumerable<Dictionary<string, object>>)parameters["collectionRules"])
            {
                var existing = rules.FirstOrDefault(x => IsClass(x, ClassOf(rule)) && Matches(x, "ResourceClassName", Convert.ToString(rule["ResourceClassName"])) && Matches(x, "ResourceID", Convert.ToString(rule["ResourceID"], CultureInfo.InvariantCulture)));
                if (add && existing == null)
                {
                    var newRule = Copy(rule);
                    var resource = FindResource(Convert.ToInt32(rule["ResourceID"]));
                    if (!newRule.ContainsKey("RuleName") && resource != null)
                        newRule["RuleName"] = resource.ContainsKey("Name") ? resource["Name"] : null;
                    rules.Add(newRule);
                }
                else if (!add && existing != null)
                {
                    rules.Remove(existing);
                }
            }

            stored["CollectionRules"] = rules;
            return 0;
        }

        private int CreateRelationship(Dictionary<string, object> parameters)
        {
            var machineResourceID = Convert.ToInt32(parameters["MachineResourceID"]);
            var userName = (string)parameters["UserAccountName"];
            var typeID = Convert.ToInt32(parameters["TypeID"]);
            if (FindResource(machineResourceID) == null || string.IsNullOrEmpty(userName))
                return 1;

            var relationship = instances.FirstOrDefault(x => IsClass(x, "SMS_UserMachineRelationship") && Matches(x, "ResourceId", machineResourceID.ToString(CultureInfo.InvariantCulture)) && Matches(x, "UniqueUserName", userName));
            if (relationship == null)
            {
                relationship = NewObject("SMS_UserMachineRelationship");
                relationship["RelationshipResourceID"] = nextRelationshipID++;
                relationship["ResourceId"] = machineResourceID;
                relationship["UniqueUserName"] = userName;
                relationship["Sources"] = new[] { Convert.ToInt32(parameters["SourceID"]) };
                relationship["Types"] = new int[0];
                relationship["IsActive"] = true;
                instances.Add(relationship);
            }
            if (!instances.Any(x => IsClass(x, "SMS_R_User") && Matches(x, "UniqueUserName", userName)))
            {
                var user = NewObject("SMS_R_User");
                user["ResourceID"] = nextUserResourceID++;
                user["UniqueUserName"] = userName;
                var slash = userName.IndexOf('\\');
                user["WindowsNTDomain"] = slash < 0 ? string.Empty : userName.Substring(0, slash);
                user["UserName"] = userName.Substring(slash + 1);
                user["FullUserName"] = user["UserName"];
                instances.Add(user);
            }
            var types = (int[])relationship["Types"];
            if (!types.Contains(typeID))
                relationship["Types"] = types.Concat(new[] { typeID }).ToArray();
            return 0;
        }

        /// <summary>
        /// A relationship left without any type is removed.
        /// </summary>
        private int RemoveRelationshipType(Dictionary<string, object> instance, int typeID)
        {
            var relationship = Find(instance);
            var types = (int[])relationship["Types"];
            if (!types.Contains(typeID))
                return 1;

            relationship["Types"] = types.Where(x => x != typeID).ToArray();
            if (((int[])relationship["Types"]).Length == 0)
                instances.Remove(relationship);
            return 0;
        }

        /// <summary>
        /// Writes the instances to the site file (a new file, then renamed, so a reader sees a whole site).
        /// </summary>
        private void Save()
        {
            if (file == null)
                return;
            var written = file + ".new";
            using (var stream = File.Create(written))
                new BinaryFormatter().Serialize(stream, instances);
            if (File.Exists(file))
                File.Replace(written, file, null);
            else
                File.Move(written, file);
        }

        private void AddCollection(string collectionID, string name, int collectionType)
        {
            var collection = NewObject("SMS_Collection");
            collection["CollectionID"] = collectionID;
            collection["Name"] = name;
            collection["CollectionType"] = collectionType;
            collection["CollectionRules"] = new List<Dictionary<string, object>>();
            instances.Add(collection);
        }

        private Dictionary<string, object> FindResource(int resourceID)
        {
            var id = resourceID.ToString(CultureInfo.InvariantCulture);
            return instances.FirstOrDefault(x => IsClass(x, "SMS_R_System") && Matches(x, "ResourceID", id));
        }

        private Dictionary<string, object> Find(Dictionary<string, object> values)
        {
            var className = ClassOf(values);
            string key;
            Dictionary<string, object> stored = null;
            if (className != null && keyProperties.TryGetValue(className, out key) && values.ContainsKey(key))
                stored = instances.FirstOrDefault(x => IsClass(x, className) && Matches(x, key, Convert.ToString(values[key], CultureInfo.InvariantCulture)));
            if (stored == null)
                throw new InvalidOperationException(string.Format("Instance of '{0}' not found", className));
            return stored;
        }

        private static bool IsClass(Dictionary<string, object> values, string className)
        {
            return string.Equals(ClassOf(values), className, StringComparison.OrdinalIgnoreCase);
        }

        private static bool Matches(Dictionary<string, object> values, string property, string value)
        {
            object stored;
            return values.TryGetValue(property, out stored) && stored != null && string.Equals(Convert.ToString(stored, CultureInfo.InvariantCulture), value, StringComparison.OrdinalIgnoreCase);
        }
    }
}
