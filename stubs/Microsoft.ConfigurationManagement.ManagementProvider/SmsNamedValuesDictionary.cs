// Stand-in for the SCCM SDK's SmsNamedValuesDictionary (SCCM itself can't be had here).
// The connection manager fills it with the values of the site it connects to.
using System;
using System.Collections.Generic;

namespace Microsoft.ConfigurationManagement.ManagementProvider
{
    public class SmsNamedValuesDictionary : Dictionary<string, object>
    {
        public SmsNamedValuesDictionary()
            : base(StringComparer.OrdinalIgnoreCase)
        {
        }
    }
}
