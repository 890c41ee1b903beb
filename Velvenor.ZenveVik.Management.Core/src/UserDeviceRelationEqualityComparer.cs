/*
 * Treats two relations as equal when both their user resource ID and device ID match. The hash
 * XORs the same two fields, so it agrees with Equals.
 */
using Velvenor.ZenveVik.Management.DataAccess;
using System.Collections.Generic;

namespace Velvenor.ZenveVik.Management.Core
{
    internal class UserDeviceRelationEqualityComparer : IEqualityComparer<UserDeviceRelation>
    {
        public bool Equals(UserDeviceRelation x, UserDeviceRelation y)
        {
            return x.UserResourceID == y.UserResourceID &&
                   x.DeviceID == y.DeviceID;
        }

        public int GetHashCode(UserDeviceRelation obj)
        {
            return obj.UserResourceID.GetHashCode() ^ obj.DeviceID.GetHashCode();
        }
    }
}
