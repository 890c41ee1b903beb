/*
 * Contract for reading a device's staging state and steps by device ID and for staging or
 * confirming a batch of devices.
 */
using System.Collections.Generic;

namespace Velvenor.ZenveVik.Management.Common.Staging
{
    public interface IStagingManager
    {
        StagingStateInfo GetStagingState(int deviceID);

        ICollection<StagingSequenceStep> ListStagingSequenceSteps(int deviceID);

        /// <summary>
        /// Both flags apply to every device in the batch.
        /// </summary>
        void StageDevices(IEnumerable<int> deviceIDs, bool clearPxe, bool removeFromUninstallCollection);

        void ConfirmStagingStates(IEnumerable<int> deviceIDs);
    }
}
