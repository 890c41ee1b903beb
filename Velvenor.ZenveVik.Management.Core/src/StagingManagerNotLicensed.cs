/*
 * Implements IStagingManager so that every member throws EcmServerException with the code
 * LICENSE_EXPIRED, whatever the arguments, and no staging work is ever done.
 */
using System.Collections.Generic;
using Velvenor.ZenveVik.Management.Common;
using Velvenor.ZenveVik.Management.Common.Staging;

namespace Velvenor.ZenveVik.Management.Core
{
    /// <summary>
    /// Holds no state and checks no arguments, so even a null deviceIDs yields LICENSE_EXPIRED
    /// rather than ArgumentNullException.
    /// </summary>
    public class StagingManagerNotLicensed : IStagingManager
    {
        public StagingManagerNotLicensed()
        {
        }

        #region IStagingManager Members

        public StagingStateInfo GetStagingState(int deviceID)
        {
            throw new EcmServerException("LICENSE_EXPIRED");
        }

        public ICollection<StagingSequenceStep> ListStagingSequenceSteps(int deviceID)
        {
            throw new EcmServerException("LICENSE_EXPIRED");
        }

        public void StageDevices(IEnumerable<int> deviceIDs, bool clearPxe, bool removeFromUninstallCollection)
        {
            throw new EcmServerException("LICENSE_EXPIRED");
        }

        public void ConfirmStagingStates(IEnumerable<int> deviceIDs)
        {
            throw new EcmServerException("LICENSE_EXPIRED");
        }

        #endregion
    }
}
