/*
 * Compares UserIndex items by ResourceID alone. The hash is the ResourceID itself, or 0 for null.
 */
using System.Collections.Generic;

namespace Velvenor.ZenveVik.Management.Core
{
    public class UserIndexComparer : EqualityComparer<UserIndex>
    {
        public override bool Equals(UserIndex x, UserIndex y)
        {
            return x.ResourceID == y.ResourceID;
        }

        public override int GetHashCode(UserIndex obj)
        {
            if (obj != null)
            {
                return obj.ResourceID;
            }

            return 0;
        }
    }
}
