// Stand-in for the SCCM SDK's IResultObject (SCCM itself can't be had here): one instance, embedded
// object or query result of the site, with the members the Sccm project calls.
using System;
using System.Collections.Generic;

namespace Microsoft.ConfigurationManagement.ManagementProvider
{
    public interface IResultObject : IEnumerable<IResultObject>, IDisposable
    {
        /// <summary>
        /// A property of this object; reading a property it doesn't hold gives null/0/false.
        /// </summary>
        ResultObjectProperty this[string name] { get; }

        ResultObjectProperties Properties { get; }

        IResultObject ExecuteMethod(string methodName, Dictionary<string, object> methodParameters);

        object Clone();

        /// <summary>
        /// Loads the full instance (lazy properties included) from the site.
        /// </summary>
        void Get();

        /// <summary>
        /// Writes the instance to the site.
        /// </summary>
        void Put();

        void Delete();

        List<IResultObject> GetArrayItems(string propertyName);

        void SetArrayItems(string propertyName, List<IResultObject> items);
    }
}
