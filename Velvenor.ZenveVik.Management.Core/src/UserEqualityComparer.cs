/*
 * Counts two users as equal only when the resource ID and every name, path and group field match.
 * The hash combines the same fields.
 */
using Velvenor.ZenveVik.Management.DataAccess;
using System;
using System.Collections.Generic;

namespace Velvenor.ZenveVik.Management.Core
{
    internal class UserEqualityComparer : IEqualityComparer<User>
    {
        public bool Equals(User x, User y)
        {
            // String.Compare is case-sensitive here. Two null values compare equal, and a null
            // against a non-null string does not.
            return x.ResourceID == y.ResourceID &&
                   String.Compare(x.FullName, y.FullName) == 0 &&
                   String.Compare(x.UserName, y.UserName) == 0 &&
                   String.Compare(x.DomainName, y.DomainName) == 0 &&
                   String.Compare(x.UniqueUserName, y.UniqueUserName) == 0 &&
                   String.Compare(x.OUPath, y.OUPath) == 0 &&
                   String.Compare(x.GroupMembershipNames, y.GroupMembershipNames) == 0;
        }

        public int GetHashCode(User obj)
        {
            // A null field adds 0 to the XOR.
            return obj.ResourceID.GetHashCode()
                   ^ (obj.FullName != null ? obj.FullName.GetHashCode() : 0)
                   ^ (obj.UserName != null ? obj.UserName.GetHashCode() : 0)
                   ^ (obj.DomainName != null ? obj.DomainName.GetHashCode() : 0)
                   ^ (obj.UniqueUserName != null ? obj.UniqueUserName.GetHashCode() : 0)
                   ^ (obj.OUPath != null ? obj.OUPath.GetHashCode() : 0)
                   ^ (obj.GroupMembershipNames != null ? obj.GroupMembershipNames.GetHashCode() : 0);
        }
    }
}
