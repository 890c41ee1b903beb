using System;
using Velvenor.ZenveVik.Management.Common;
using Velvenor.ZenveVik.Management.Common.Software;
using System.Collections.Generic;

namespace Velvenor.ZenveVik.Management.Core
{
    /// <summary>
    /// Used for the free edition. It always reports Success with zero counts and never queries
    /// deployment data, and it ignores the userDeviceRelations argument.
    /// </summary>
    internal class FreeSoftwareStateFactory : SoftwareStateFactory
    {
        public FreeSoftwareStateFactory(string dbConnection) : base(dbConnection)
        {
        }

        public override SoftwareStateInfo CreateSoftwareState(ResourceInfo resourceInfo, IEnumerable<UserDeviceRelationInfo> userDeviceRelations)
        {
            var userDevRelSoftwareDepSummaryState = new Common.Software.SoftwareDeploymentSummaryState
            {
                IsFreeVersionState = true,
                NumError = 0,
                NumInProgress = 0,
                NumReqNotMet = 0,
                NumSuccess = 0,
                NumUnknown = 0,
                RefreshTime = DateTime.UtcNow
            };

            var assignmentSummaryState = new SoftwareAssignmentSummaryState
            {
                NumError = 0,
                NumPending = 0,
                State = SoftwareSummaryState.Success
            };

            // The same summary instance is shared by the device and user deployment states, so
            // changing one changes both.
            var softStateInfo = new SoftwareStateInfo
            {
                Resource = resourceInfo,
                SummaryState = SoftwareSummaryState.Success,
                DeviceSoftwareAssignmentSummaryState = assignmentSummaryState,
                DeviceSoftwareDeploymentSummaryState = userDevRelSoftwareDepSummaryState,
                UserSoftwareDeploymentSummaryState = userDevRelSoftwareDepSummaryState
            };

            return softStateInfo;
        }
    }
}
