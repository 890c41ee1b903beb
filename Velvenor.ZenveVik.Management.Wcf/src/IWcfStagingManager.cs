/*
 * Declares the WCF contract for staging: reading a device's staging state and sequence steps,
 * starting staging for a batch of devices, and confirming staging states for a batch.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using Velvenor.ZenveVik.Management.Common;
using Velvenor.ZenveVik.Management.Common.Users;
using Velvenor.ZenveVik.Management.Common.Permissions;
using Velvenor.ZenveVik.Management.Common.Staging;

namespace Velvenor.ZenveVik.Management.Wcf
{
    [ServiceContract]
    public interface IWcfStagingManager
    {
        [OperationContract(Action = "GetStagingState")]
        [FaultContract(typeof(WcfFaultMessage))]
        StagingStateInfo GetStagingState(int deviceID);

        [OperationContract(Action = "ListStagingSequenceSteps")]
        [FaultContract(typeof(WcfFaultMessage))]
        ICollection<StagingSequenceStep> ListStagingSequenceSteps(int deviceID);

        /// <summary>
        /// removeFromUninstallCollection defaults to false only for C# callers going through this
        /// interface. clearPxe has no default and must always be passed.
        /// </summary>
        [OperationContract(Action = "StageDevices")]
        [FaultContract(typeof(WcfFaultMessage))]
        void StageDevices(IEnumerable<int> deviceIDs, bool clearPxe, bool removeFromUninstallCollection = false);

        [OperationContract(Action = "ConfirmStagingStates")]
        [FaultContract(typeof(WcfFaultMessage))]
        void ConfirmStagingStates(IEnumerable<int> deviceIDs);
    }
}
