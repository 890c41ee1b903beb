// Stand-in for the views and tables of the SCCM site database (SQL Server can't be had here): answers
// the reads the Sccm project makes of a device's resource ID, direct collection rules, direct memberships, a device in
// a collection, the members of the collections of a type, collections by type, primary users and the
// user list, computed from the site the SDK stand-in writes to the file of the appSetting SccmSiteFile.
// A collection's members are the resources its direct rules name. A query is known by the tables it
// reads; every other query has no answer.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text.RegularExpressions;

namespace SqlServerStandIn
{
    /// <summary>
    /// The columns and rows of one answer.
    /// </summary>
    public class SiteDatabaseResult
    {
        public string[] Columns { get; set; }

        public List<object[]> Rows { get; set; }
    }

    public static class SiteDatabase
    {
        /// <summary>
        /// The answer to a query with its parameters (names without @), or null for a query the stand-in
        /// does not know or when there is no site file.
        /// </summary>
        public static SiteDatabaseResult Answer(string query, IDictionary<string, object> parameters)
        {
            var text = Regex.Replace(query, "--[^\n]*", string.Empty);
            var tables = string.Join(",", Regex.Matches(text, @"\b(?:FROM|JOIN)\s+(\w+)", RegexOptions.IgnoreCase).Cast<Match>()
                .Select(x => x.Groups[1].Value.ToLowerInvariant()).Distinct().OrderBy(x => x, StringComparer.Ordinal));
            var file = ConfigurationManager.AppSettings["SccmSiteFile"];
            if (string.IsNullOrEmpty(file) || !File.Exists(file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, file)))
                return null;

            List<Dictionary<string, object>> instances;
            using (var stream = File.OpenRead(file))
                instances = (List<Dictionary<string, object>>)new BinaryFormatter().Deserialize(stream);
            var devices = instances.Where(x => Same(x["__CLASS"], "SMS_R_System")).ToList();
            var collections = instances.Where(x => Same(x["__CLASS"], "SMS_Collection")).ToList();
            var rules = collections.SelectMany(c => ((IEnumerable<Dictionary<string, object>>)Value(c, "CollectionRules") ?? new Dictionary<string, object>[0])
                .Where(r => Same(r["__CLASS"], "SMS_CollectionRuleDirect")).Select(r => new { Collection = c, Rule = r })).ToList();
            // ResourceType 5: a device by its name, 4: a user by its unique name.
            var users = instances.Where(x => Same(x["__CLASS"], "SMS_R_User")).ToList();
            var members = rules.SelectMany(x => devices.Where(d => Same(x.Rule["ResourceClassName"], "SMS_R_System") && Same(d["ResourceID"], x.Rule["ResourceID"]))
                .Select(d => new { x.Collection, ResourceID = d["ResourceID"], ResourceType = (byte)5, Name = d["NetbiosName"] })
                .Concat(users.Where(u => Same(x.Rule["ResourceClassName"], "SMS_R_User") && Same(u["ResourceID"], x.Rule["ResourceID"]))
                .Select(u => new { x.Collection, ResourceID = u["ResourceID"], ResourceType = (byte)4, Name = u["UniqueUserName"] }))).ToList();

            switch (tables)
            {
                case "v_r_system":
                    // The latest record of the name.
                    return Result(new[] { "DeviceID" }, devices.Where(x => Same(x["NetbiosName"], Parameter(parameters, "deviceName")))
                        .Select(x => (int)x["ResourceID"]).OrderByDescending(x => x).Take(1).Select(x => new object[] { x }));
                case "collection_rules,collections_g":
                    // ArchitectureKey 5: device rules matched by name, 4: user rules matched by resource ID.
                    var resourceClass = Regex.IsMatch(text, @"ArchitectureKey\s*=\s*5") ? "SMS_R_System" : "SMS_R_User";
                    return Result(new[] { "CollectionID", "DeviceID", "DeviceName" }, rules
                        .Where(x => Same(x.Rule["ResourceClassName"], resourceClass) && Same(x.Collection["CollectionID"], Parameter(parameters, "collectionID")) &&
                            (parameters.ContainsKey("deviceName") ? Same(Value(x.Rule, "RuleName"), parameters["deviceName"]) : Same(x.Rule["ResourceID"], Parameter(parameters, "resourceID"))))
                        .Select(x => new[] { x.Collection["CollectionID"], x.Rule["ResourceID"], Value(x.Rule, "RuleName") }));
                case "v_collection,v_fullcollectionmembership":
                    if (!Regex.IsMatch(text, @"IsDirect\s*=\s*1"))
                        return Result(new[] { "CollectionID", "ResourceID", "ResourceType", "Name" }, members.Where(x => Same(x.Collection["CollectionType"], Parameter(parameters, "collectionType")))
                            .Select(x => new[] { x.Collection["CollectionID"], x.ResourceID, x.ResourceType, x.Name }));
                    return Result(new[] { "CollectionID", "CollectionType", "Name" }, rules
                        .Where(x => Same(x.Rule["ResourceClassName"], "SMS_R_System") && devices.Any(d => Same(d["ResourceID"], x.Rule["ResourceID"]) && Same(d["NetbiosName"], Parameter(parameters, "deviceName"))))
                        .Select(x => new[] { x.Collection["CollectionID"], x.Collection["CollectionType"], x.Collection["Name"] }));
                case "v_fullcollectionmembership":
                    return Result(new[] { "CollectionID", "DeviceResourceID", "DeviceName" }, members.Where(x => Same(x.ResourceType, Parameter(parameters, "resourceType")) &&
                        Same(x.Name, Parameter(parameters, "deviceName")) && Same(x.Collection["CollectionID"], Parameter(parameters, "collectionID")))
                        .Select(x => new[] { x.Collection["CollectionID"], x.ResourceID, x.Name }));
                case "v_collection":
                    return Result(new[] { "CollectionID", "Name" }, collections.Where(x => Same(x["CollectionType"], Parameter(parameters, "collectionType")))
                        .Select(x => new[] { x["CollectionID"], x["Name"] }));
                case "usermachinerelation,usermachinetyperelation,v_r_system,v_r_user":
                    return PrimaryUsers(users, devices, instances, parameters, false);
                case "usermachinerelation,usermachinetyperelation,v_r_system,v_r_user,v_ra_user_usergroupname,v_ra_user_userouname":
                    return PrimaryUsers(users, devices, instances, parameters, true);
            }
            return null;
        }

        /// <summary>
        /// Active primary (type 1) relationships: by user, the devices (the user need not be known); by
        /// device name (its latest record below 2097152000) or for all devices, the known users. The user
        /// list is every user with the names of its primary devices joined with commas (the site holds no
        /// OU and no group names).
        /// </summary>
        private static SiteDatabaseResult PrimaryUsers(List<Dictionary<string, object>> users, List<Dictionary<string, object>> devices, List<Dictionary<string, object>> instances, IDictionary<string, object> parameters, bool userList)
        {
            var relations = from relation in instances
                            where Same(relation["__CLASS"], "SMS_UserMachineRelationship") && (bool)relation["IsActive"] && ((int[])relation["Types"]).Contains(1)
                            join device in devices on relation["ResourceId"] equals device["ResourceID"]
                            select new { Relation = relation, Device = device };
            if (userList)
                return Result(new[] { "UserResourceID", "FullName", "UserName", "DomainName", "UniqueUserName", "UserOUPath", "GroupMembershipNames", "PrimaryDeviceNames" }, users
                    .Select(u => new { User = u, Devices = relations.Where(x => Same(x.Relation["UniqueUserName"], u["UniqueUserName"])).Select(x => x.Device["NetbiosName"]).ToList() })
                    .Select(x => new[] { x.User["ResourceID"], x.User["FullUserName"], x.User["UserName"], x.User["WindowsNTDomain"], x.User["UniqueUserName"], null, null, x.Devices.Any() ? string.Join(",", x.Devices) : null }));
            if (parameters.ContainsKey("UniqueUserName"))
                return Result(new[] { "DeviceID", "DeviceName", "UserName" }, relations.Where(x => Same(x.Relation["UniqueUserName"], parameters["UniqueUserName"]))
                    .Select(x => new[] { x.Device["ResourceID"], x.Device["NetbiosName"], x.Relation["UniqueUserName"] }));

            if (parameters.ContainsKey("deviceName"))
            {
                var deviceID = devices.Where(x => Same(x["NetbiosName"], parameters["deviceName"]) && (int)x["ResourceID"] < 2097152000).Select(x => (int?)(int)x["ResourceID"]).Max();
                relations = relations.Where(x => Same(x.Device["ResourceID"], deviceID));
            }
            return Result(new[] { "UserResourceID", "FullName", "UserName", "DomainName", "UniqueUserName", "DeviceResourceID" }, relations
                .SelectMany(x => users.Where(u => Same(u["UniqueUserName"], x.Relation["UniqueUserName"]))
                    .Select(u => new[] { u["ResourceID"], u["FullUserName"], u["UserName"], u["WindowsNTDomain"], u["UniqueUserName"], x.Device["ResourceID"] })));
        }

        private static SiteDatabaseResult Result(string[] columns, IEnumerable<object[]> rows)
        {
            return new SiteDatabaseResult { Columns = columns, Rows = rows.ToList() };
        }

        private static object Parameter(IDictionary<string, object> parameters, string name)
        {
            object value;
            return parameters.TryGetValue(name, out value) ? value : null;
        }

        private static object Value(Dictionary<string, object> values, string name)
        {
            object value;
            return values.TryGetValue(name, out value) ? value : null;
        }

        /// <summary>
        /// Equal as text, ignoring case (the site database's collation); null equals nothing.
        /// </summary>
        private static bool Same(object value, object other)
        {
            return value != null && other != null && string.Equals(Convert.ToString(value, CultureInfo.InvariantCulture), Convert.ToString(other, CultureInfo.InvariantCulture), StringComparison.OrdinalIgnoreCase);
        }
    }
}
