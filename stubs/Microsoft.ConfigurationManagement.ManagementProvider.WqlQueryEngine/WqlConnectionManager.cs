// Stand-in for the SCCM SDK's WqlConnectionManager (SCCM itself can't be had here): connects to the
// in-memory site of the given server name (SmsSite) instead of the SMS Provider's WMI namespace.
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Microsoft.ConfigurationManagement.ManagementProvider.WqlQueryEngine
{
    public class WqlConnectionManager
    {
        private readonly SmsNamedValuesDictionary namedValues;
        private SmsSite site;

        public WqlConnectionManager(SmsNamedValuesDictionary namedValues)
        {
            this.namedValues = namedValues;
            this.QueryProcessor = new WqlQueryProcessor(this);
        }

        public WqlQueryProcessor QueryProcessor { get; private set; }

        internal SmsSite Site
        {
            get
            {
                if (site == null)
                    throw new InvalidOperationException("Not connected");
                return site;
            }
        }

        public bool Connect(string server)
        {
            return Connect(server, null, null);
        }

        public bool Connect(string server, string userName, string password)
        {
            if (string.IsNullOrEmpty(server))
                throw new ArgumentException("server is null or empty");

            site = SmsSite.Get(server);
            var connection = string.Format(@"\\{0}\root\sms\site_{1}", server, site.SiteCode);
            namedValues["ProviderLocation"] = connection + @":SMS_ProviderLocation";
            namedValues["ProviderMachineName"] = server;
            namedValues["Connection"] = connection;
            namedValues["ConnectedSiteCode"] = site.SiteCode;
            namedValues["ServerName"] = server;
            namedValues["SiteName"] = site.SiteName;
            namedValues["ConnectedServerVersion"] = site.Version;
            namedValues["BuildNumber"] = site.BuildNumber;
            return true;
        }

        public void Close()
        {
            site = null;
        }

        /// <summary>
        /// Calls a static method of a site class (e.g. SMS_Site.ImportMachineEntry).
        /// </summary>
        public IResultObject ExecuteMethod(string className, string methodName, Dictionary<string, object> methodParameters)
        {
            return new WqlResultObject(this, Site.ExecuteMethod(className, methodName, null, WqlResultObject.ToValues(methodParameters)));
        }

        /// <summary>
        /// Path form: Class.Key='value' (several keys separated by commas). Throws when there is no such instance.
        /// </summary>
        public IResultObject GetInstance(string objectPath)
        {
            var match = Regex.Match(objectPath, @"^\s*(\w+)\.(.+)$");
            if (!match.Success)
                throw new ArgumentException(string.Format("Invalid object path '{0}'", objectPath));

            var conditions = new List<KeyValuePair<string, string>>();
            foreach (Match key in Regex.Matches(match.Groups[2].Value, @"(\w+)\s*=\s*(?:'((?:[^'\\]|\\.)*)'|""((?:[^""\\]|\\.)*)""|([^,\s]+))"))
                conditions.Add(new KeyValuePair<string, string>(key.Groups[1].Value, WqlQueryProcessor.Unescape(key.Groups[2].Success ? key.Groups[2].Value : key.Groups[3].Success ? key.Groups[3].Value : key.Groups[4].Value)));

            var instances = Site.Select(match.Groups[1].Value, conditions, true);
            if (instances.Count == 0)
                throw new InvalidOperationException(string.Format("Instance '{0}' not found", objectPath));
            return new WqlResultObject(this, instances[0]);
        }

        /// <summary>
        /// A new, not yet written instance of a site class; Put writes it.
        /// </summary>
        public IResultObject CreateInstance(string className)
        {
            return new WqlResultObject(this, SmsSite.NewObject(className));
        }

        public IResultObject CreateEmbeddedObjectInstance(string className)
        {
            return new WqlResultObject(this, SmsSite.NewObject(className));
        }
    }
}
