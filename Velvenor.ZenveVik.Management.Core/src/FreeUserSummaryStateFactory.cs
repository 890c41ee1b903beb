/*
 * Builds user summary entries with fixed placeholder states: staging and Windows Update compliance
 * are Unknown and software is NotApplicable. Only the primary device names are worked out from the
 * inputs, by joining each user's device IDs against the authorized device list.
 */
using Velvenor.ZenveVik.Management.Common.Devices;
using Velvenor.ZenveVik.Management.Common.Software;
using Velvenor.ZenveVik.Management.Common.Users;
using Velvenor.ZenveVik.Management.Common.WindowsUpdates;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Principal;

namespace Velvenor.ZenveVik.Management.Core
{
    public class FreeUserSummaryStateFactory : IUserSummaryStateFactory
    {
        public FreeUserSummaryStateFactory()
        { }


        /// <summary>
        /// Gives one entry per dictionary key, in the dictionary's order. PrimaryDeviceNames names
        /// the user's devices found among authorizedDeviceInfos, as UserSummaryStateFactory does.
        /// </summary>
        public ICollection<UserPrimaryDeviceAllocationSummaryState> CreateUserPrimaryDeviceAllocationSummaryState(WindowsIdentity identity, IDictionary<int, List<int>> userPrimaryDeviceAllocations,
                                                                                                                   IEnumerable<DeviceInfo> authorizedDeviceInfos)
        {
            if (identity == null)
            {
                throw new ArgumentNullException("identity");
            }

            if (userPrimaryDeviceAllocations == null)
            {
                throw new ArgumentNullException("userPrimaryDeviceAllocations");
            }

            // ToList runs the query before returning. The Join is an inner join that keeps the
            // order of x.Value. IDs with no authorized device are dropped, and a repeated ID
            // repeats its name. Example: x.Value [3, 7] with devices {3: "PC-A"} gives ["PC-A"].
            return userPrimaryDeviceAllocations.Select(x => new UserPrimaryDeviceAllocationSummaryState
            {
                UserResourceID = x.Key,
                SummaryState = new UserSummaryState
                {
                    StagingSummaryState = Common.Users.SummaryState.Unknown,
                    SoftwareSummaryState = Common.Software.SoftwareSummaryState.NotApplicable,
                    WindowsUpdateComplianceStateCompany = Common.WindowsUpdates.WindowsUpdateComplianceState.Unknown
                },
                PrimaryDeviceNames = x.Value.Join(authorizedDeviceInfos, a => a, b => b.ID, (a, b) => b.Name).ToList()
            }).ToList();
        }
    }
}
