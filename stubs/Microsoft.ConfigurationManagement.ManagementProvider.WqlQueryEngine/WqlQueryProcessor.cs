// Stand-in for the query processor of the SCCM SDK's WqlConnectionManager (SCCM itself can't be had
// here): the WQL that the Sccm project sends, "SELECT * FROM Class [WHERE Prop = value [AND ...]]".
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Microsoft.ConfigurationManagement.ManagementProvider.WqlQueryEngine
{
    public class WqlQueryProcessor
    {
        private readonly WqlConnectionManager connection;

        internal WqlQueryProcessor(WqlConnectionManager connection)
        {
            this.connection = connection;
        }

        /// <summary>
        /// Returns the matching instances as an enumerable result; lazy properties are left out until Get.
        /// </summary>
        public IResultObject ExecuteQuery(string query)
        {
            var match = Regex.Match(query, @"^\s*SELECT\s+\*\s+FROM\s+(\w+)(?:\s+WHERE\s+(.+?))?\s*$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            if (!match.Success)
                throw new NotSupportedException(string.Format("Query not supported: {0}", query));

            var conditions = new List<KeyValuePair<string, string>>();
            if (match.Groups[2].Success)
            {
                foreach (var part in Regex.Split(match.Groups[2].Value, @"\s+AND\s+(?=(?:[^']*'[^']*')*[^']*$)", RegexOptions.IgnoreCase))
                {
                    var condition = Regex.Match(part, @"^\s*(\w+)\s*=\s*(?:'((?:[^'\\]|\\.)*)'|(\S+))\s*$");
                    if (!condition.Success)
                        throw new NotSupportedException(string.Format("Condition not supported: {0}", part));
                    conditions.Add(new KeyValuePair<string, string>(condition.Groups[1].Value, condition.Groups[2].Success ? Unescape(condition.Groups[2].Value) : condition.Groups[3].Value));
                }
            }

            var results = new List<IResultObject>();
            foreach (var instance in connection.Site.Select(match.Groups[1].Value, conditions, false))
                results.Add(new WqlResultObject(connection, instance));
            return new WqlResultObject(connection, results);
        }

        internal static string Unescape(string literal)
        {
            return Regex.Replace(literal, @"\\(.)", "$1");
        }
    }
}
