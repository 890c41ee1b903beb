/*
 * Treats two DeviceItems as equal when their DeviceNames match case-insensitively under the
 * invariant culture, ignoring MAC, GUID and variables. Hashing uses the same comparer, so equal
 * items hash alike.
 */
using System;
using System.Collections.Generic;

namespace Velvenor.ZenveVik.Management.Core
{
    public class DeviceItemEqualityComparer : IEqualityComparer<DeviceItem>
    {
        public bool Equals(DeviceItem x, DeviceItem y)
        {
            return x.DeviceName.Equals(y.DeviceName, StringComparison.InvariantCultureIgnoreCase);
        }

        public int GetHashCode(DeviceItem obj)
        {
            return StringComparer.InvariantCultureIgnoreCase.GetHashCode(obj.DeviceName);
        }
    }
}
