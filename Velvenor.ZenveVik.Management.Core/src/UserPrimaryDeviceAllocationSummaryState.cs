/*
 * Pairs a user's resource ID with a summary state and primary device names, which UserReader joins
 * to user items by UserResourceID.
 */
using System.Collections.Generic;
using Velvenor.ZenveVik.Management.Common.Users;

namespace Velvenor.ZenveVik.Management.Core
{
    public class UserPrimaryDeviceAllocationSummaryState
    {
        public int UserResourceID { get; set; }
        public UserSummaryState SummaryState { get; set; }
        public ICollection<string> PrimaryDeviceNames { get; set; }
    }
}
