/*
 * Decides whether two Device records carry the same updatable data, for use wherever an
 * IEqualityComparer<Device> is needed, such as Distinct or dictionary lookups. Equals compares the
 * scalar fields, then variable assignments sorted by variable name, then primary users sorted by
 * unique user name. GetHashCode mixes the same scalar fields with only the collection counts, so
 * devices that Equals matches hash alike.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Velvenor.ZenveVik.Management.Common.Devices;

namespace Velvenor.ZenveVik.Management.Core
{
    public class DeviceUpdateComparer : IEqualityComparer<Device>
    {
        static DeviceUpdateComparer instance;

        /// <summary>
        /// Created on first access and reused after that; the comparer keeps no per-call state.
        /// </summary>
        public static DeviceUpdateComparer Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new DeviceUpdateComparer();
                }

                return instance;
            }
        }

        public bool Equals(Device x, Device y)
        {
            // A null on either side, including both, yields false.
            if (x == null) return false;
            if (y == null) return false;

            if (x.ID == y.ID
                && x.DeviceTypeID == y.DeviceTypeID
                && String.Compare(x.Name, y.Name) == 0
                && String.Compare(x.MacAddress, y.MacAddress) == 0
                && String.Compare(x.SMBiosGuidString, y.SMBiosGuidString) == 0)
            {
                // Sorting by variable name makes assignment order irrelevant; SequenceEqual then
                // compares elements with their own default equality, and null on exactly one side
                // fails.
                if (x.DeviceVariableAssignments == null && y.DeviceVariableAssignments == null
                    || x.DeviceVariableAssignments != null
                    && y.DeviceVariableAssignments != null
                    && x.DeviceVariableAssignments.OrderBy(a => a.DeviceVariable.VariableName).SequenceEqual(y.DeviceVariableAssignments.OrderBy(a => a.DeviceVariable.VariableName)))
                {
                    if (x.PrimaryUsers == null && y.PrimaryUsers == null)
                    {
                        return true;
                    }
                    else if (x.PrimaryUsers != null && y.PrimaryUsers != null)
                    {
                        // The same order-insensitive check for users; lists of different lengths
                        // fail.
                        return (x.PrimaryUsers.OrderBy(a => a.UniqueUserName).SequenceEqual(y.PrimaryUsers.OrderBy(a => a.UniqueUserName)));
                    }
                    else
                    {
                        return false;
                    }
                }
            }

            return false;
        }

        public int GetHashCode(Device obj)
        {
            if (obj == null) return 0;

            // Null and empty strings both contribute 0. Collections add only their Count, which
            // stays consistent with Equals because equal sequences always have equal counts.
            int hash = obj.ID.GetHashCode() ^
                       obj.DeviceTypeID.GetHashCode() ^
                       (!String.IsNullOrEmpty(obj.Name) ? obj.Name.GetHashCode() : 0) ^
                       (!String.IsNullOrEmpty(obj.MacAddress) ? obj.MacAddress.GetHashCode() : 0) ^
                       (!String.IsNullOrEmpty(obj.SMBiosGuidString) ? obj.SMBiosGuidString.GetHashCode() : 0) ^
                       (obj.DeviceVariableAssignments != null ? obj.DeviceVariableAssignments.Count().GetHashCode() : 0) ^
                       (obj.PrimaryUsers != null ? obj.PrimaryUsers.Count().GetHashCode() : 0);

            return hash;
        }
    }
}
