/*
 * Counts two users as the same when their resource IDs match, ignoring every other field.
 */
using Velvenor.ZenveVik.Management.DataAccess;
using System.Collections.Generic;

namespace Velvenor.ZenveVik.Management.Core
{
    internal class UserIdentifierEqualityComparer : IEqualityComparer<User>
    {
        public bool Equals(User x, User y)
        {
            return x.ResourceID == y.ResourceID;
        }

        public int GetHashCode(User obj)
        {
            return obj.ResourceID.GetHashCode();
        }
    }
}
