/*
 * Turns a map from user resource IDs to primary device IDs into one allocation summary per user.
 * The public method walks the map and hands each pair to a private per-user builder. That builder
 * joins the user's device IDs against the device list passed in, then reduces the matched devices'
 * staging and Windows Update states through two static helpers. Callers pass the device list
 * already fetched for those IDs, so the join needs no further lookups.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Principal;
using Velvenor.ZenveVik.Management.Common.Devices;
using Velvenor.ZenveVik.Management.Common.Software;
using Velvenor.ZenveVik.Management.Common.Staging;
using Velvenor.ZenveVik.Management.Common.Users;
using Velvenor.ZenveVik.Management.Common.WindowsUpdates;

namespace Velvenor.ZenveVik.Management.Core
{
    public class UserSummaryStateFactory : IUserSummaryStateFactory
    {
        private ISoftwareStateFactory softwareStateFactory;

        public UserSummaryStateFactory(ISoftwareStateFactory softwareStateFactory)
        {
            this.softwareStateFactory = softwareStateFactory;
        }

        /// <summary>
        /// Gives one entry per dictionary key, including users with no devices; device lists are
        /// matched only against authorizedDeviceInfos.
        /// </summary>
        public ICollection<UserPrimaryDeviceAllocationSummaryState> CreateUserPrimaryDeviceAllocationSummaryState(WindowsIdentity identity, IDictionary<int, List<int>> userPrimaryDeviceAllocations, IEnumerable<DeviceInfo> authorizedDeviceInfos)
        {
            if (userPrimaryDeviceAllocations == null)
            {
                throw new ArgumentNullException("userPrimaryDeviceAllocations");
            }

            // ToList runs every per-user join at once, so the returned collection can be
            // enumerated repeatedly; entries follow the map's enumeration order.
            return userPrimaryDeviceAllocations.Select(x => CreateUserSummaryState(x.Key, x.Value, authorizedDeviceInfos))
                .ToList();
        }

        private static SummaryState CreateStagingSummaryState(ICollection<StagingSummaryState> stagingSummaryStates)
        {
            // Precedence: no states gives NoDevice, then any error gives Error, then all OK gives
            // OK, then all noncompliant gives NonCompliant, and any other mix gives Unknown.
            // Example: {OK, NONCOMPLIANT} gives Unknown.
            if (stagingSummaryStates == null || !stagingSummaryStates.Any())
            {
                return SummaryState.NoDeviceAllocated;
            }

            // Any one of these four error states on any device decides the result, even when the
            // other devices are OK. Example: {OK, ERROR_DEPLOYMENT} gives Error.
            if (stagingSummaryStates.Any(x => x == StagingSummaryState.ERROR_PROVISIONING || x == StagingSummaryState.ERROR_DEPLOYMENT || x == StagingSummaryState.ERROR_SOFTWARE_UPDATE 
            || x == StagingSummaryState.ERROR_WINDOWS_UPDATE))
            {
                return SummaryState.Error;
            }

            // The empty case has already returned, so All here cannot succeed vacuously on an
            // empty collection.
            if (stagingSummaryStates.All(x => x == StagingSummaryState.OK))
            {
                return SummaryState.Completed;
            }

            if (stagingSummaryStates.All(x => x == StagingSummaryState.NONCOMPLIANT))
            {
                return SummaryState.NotCompleted;
            }

            return SummaryState.Unknown;
        }

        /// <summary>
        /// Reduces the company compliance of each device to one value for the user. Example:
        /// Compliant, Compliant and NonCompliant gives NonCompliant.
        /// </summary>
        private static WindowsUpdateComplianceState CreateWindowsUpdateComplianceStateCompany(
            ICollection<WindowsUpdateSummaryState> windowsUpdateSummaryStates)
        {
            // Null and empty both mean no device, matching how the staging helper treats them.
            if (windowsUpdateSummaryStates == null || !windowsUpdateSummaryStates.Any())
            {
                return WindowsUpdateComplianceState.NoDevice;
            }

            // A single device that is not Compliant makes the user NonCompliant.
            if (windowsUpdateSummaryStates.All(x =>
                x.WindowsUpdateComplianceData.ComplianceStateCompany == WindowsUpdateComplianceState.Compliant))
            {
                return WindowsUpdateComplianceState.Compliant;
            }

            return WindowsUpdateComplianceState.NonCompliant;
        }

        /// <summary>
        /// Every state starts at its no-device value, so a user with no usable devices still gets a
        /// complete entry rather than being skipped.
        /// </summary>
        private UserPrimaryDeviceAllocationSummaryState CreateUserSummaryState(int userResourceID, List<int> primaryDeviceIDs, IEnumerable<DeviceInfo> deviceInfos)
        {
            SummaryState stagingSummaryState = SummaryState.NoDeviceAllocated;
            // Software state is never computed here, so it always stays NoDevice.
            SoftwareSummaryState softwareSummaryState = SoftwareSummaryState.NoDevice;
            WindowsUpdateComplianceState windowsUpdateComplianceStateCompany =
                WindowsUpdateComplianceState.NoDevice;
            ICollection<string> primaryDeviceNames = new List<string>();

            // An empty ID list skips the join entirely and keeps the defaults set above.
            if(primaryDeviceIDs.Any())
            {
                // Devices missing from the authorized list drop out; if none remain, every state
                // stays NoDevice and the name list stays empty.
                var primaryNdevices = primaryDeviceIDs.Join(deviceInfos, a => a, b => b.ID, (a, b) => b).ToList();
                if(primaryNdevices.Any())
                {
                    // Example: two matched devices both staged OK give Completed, while one OK and
                    // one with no error but not OK gives Unknown.
                    stagingSummaryState =
                        CreateStagingSummaryState(primaryNdevices.Select(x => x.StagingState).ToList());
                    windowsUpdateComplianceStateCompany = CreateWindowsUpdateComplianceStateCompany(primaryNdevices.Select(x => x.WindowsUpdateSummaryState).ToList());
                    // Join yields one row per match, so a device ID repeated in either input
                    // repeats that device's name here. The repeated states are counted again too,
                    // which leaves the Any and All results unchanged.
                    primaryDeviceNames = primaryNdevices.Select(x => x.Name).ToList();
                }
            }

            // The three reduced states travel together in one object, which the summary entry
            // below carries alongside the user ID and device names.
            var userSummaryState = new UserSummaryState()
            {
                StagingSummaryState = stagingSummaryState,
                SoftwareSummaryState = softwareSummaryState,
                WindowsUpdateComplianceStateCompany = windowsUpdateComplianceStateCompany
            };

            return new UserPrimaryDeviceAllocationSummaryState()
            {
                UserResourceID = userResourceID,
                SummaryState = userSummaryState,
                PrimaryDeviceNames = primaryDeviceNames
            };
        }
    }
}
