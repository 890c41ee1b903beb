// Stand-in for the property access of the SCCM SDK's IResultObject (SCCM itself can't be had here):
// typed views on one value of an object's property bag.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.ConfigurationManagement.ManagementProvider
{
    public class ResultObjectProperty
    {
        private readonly IDictionary<string, object> values;
        private readonly string name;

        public ResultObjectProperty(IDictionary<string, object> values, string name)
        {
            this.values = values;
            this.name = name;
        }

        private object Value
        {
            get
            {
                object value;
                return values.TryGetValue(name, out value) ? value : null;
            }
        }

        public string StringValue
        {
            get { return Value == null ? null : Convert.ToString(Value); }
            set { values[name] = value; }
        }

        public int IntegerValue
        {
            get { return Value == null ? 0 : Convert.ToInt32(Value); }
            set { values[name] = value; }
        }

        public bool BooleanValue
        {
            get { return Value != null && Convert.ToBoolean(Value); }
            set { values[name] = value; }
        }

        /// <summary>
        /// Read only in this stub, while the SDK property can also be set.
        /// </summary>
        public string[] StringArrayValue
        {
            get
            {
                var array = Value as System.Collections.IEnumerable;
                return Value == null || Value is string ? null : array.Cast<object>().Select(x => Convert.ToString(x)).ToArray();
            }
        }
    }

    public class ResultObjectProperties
    {
        private readonly IDictionary<string, object> values;

        public ResultObjectProperties(IDictionary<string, object> values)
        {
            this.values = values;
        }

        public ResultObjectProperty this[string name]
        {
            get { return new ResultObjectProperty(values, name); }
        }
    }
}
