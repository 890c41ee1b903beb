// Stand-in for the SCCM SDK's result objects (SCCM itself can't be had here): a detached copy of one
// instance of the in-memory site (or a list of them for a query); Put/Delete/Get/ExecuteMethod go to the site.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.ConfigurationManagement.ManagementProvider.WqlQueryEngine
{
    internal class WqlResultObject : IResultObject
    {
        private readonly WqlConnectionManager connection;
        private readonly List<IResultObject> results;
        private Dictionary<string, object> values;

        public WqlResultObject(WqlConnectionManager connection, Dictionary<string, object> values)
        {
            this.connection = connection;
            this.values = values;
        }

        public WqlResultObject(WqlConnectionManager connection, List<IResultObject> results)
        {
            this.connection = connection;
            this.results = results;
            this.values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        }

        public ResultObjectProperty this[string name]
        {
            get { return new ResultObjectProperty(values, name); }
        }

        public ResultObjectProperties Properties
        {
            get { return new ResultObjectProperties(values); }
        }

        public IResultObject ExecuteMethod(string methodName, Dictionary<string, object> methodParameters)
        {
            return new WqlResultObject(connection, connection.Site.ExecuteMethod(SmsSite.ClassOf(values), methodName, values, ToValues(methodParameters)));
        }

        public object Clone()
        {
            return new WqlResultObject(connection, SmsSite.Copy(values));
        }

        public void Get()
        {
            values = connection.Site.Reload(values);
        }

        public void Put()
        {
            connection.Site.Put(values);
        }

        public void Delete()
        {
            connection.Site.Delete(values);
        }

        public List<IResultObject> GetArrayItems(string propertyName)
        {
            object items;
            values.TryGetValue(propertyName, out items);
            var list = items as IEnumerable<Dictionary<string, object>>;
            return list == null ? new List<IResultObject>() : list.Select(x => (IResultObject)new WqlResultObject(connection, SmsSite.Copy(x))).ToList();
        }

        public void SetArrayItems(string propertyName, List<IResultObject> items)
        {
            values[propertyName] = items.Select(x => SmsSite.Copy(((WqlResultObject)x).values)).ToList();
        }

        public IEnumerator<IResultObject> GetEnumerator()
        {
            return (results ?? new List<IResultObject> { this }).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Nothing is released here. The SDK object releases its underlying WMI object.
        /// </summary>
        public void Dispose()
        {
        }

        /// <summary>
        /// Method parameters as site values: result objects become property bags.
        /// </summary>
        internal static Dictionary<string, object> ToValues(Dictionary<string, object> methodParameters)
        {
            var result = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            if (methodParameters != null)
            {
                foreach (var parameter in methodParameters)
                {
                    if (parameter.Value is WqlResultObject)
                        result[parameter.Key] = SmsSite.Copy(((WqlResultObject)parameter.Value).values);
                    else if (parameter.Value is IEnumerable<IResultObject>)
                        result[parameter.Key] = ((IEnumerable<IResultObject>)parameter.Value).Select(x => SmsSite.Copy(((WqlResultObject)x).values)).ToList();
                    else
                        result[parameter.Key] = parameter.Value;
                }
            }
            return result;
        }
    }
}
