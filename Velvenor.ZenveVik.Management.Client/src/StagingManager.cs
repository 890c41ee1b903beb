/*
 * Forwards staging queries and commands for devices identified by int IDs to an IWcfStagingManager
 * proxy. Queries go through ExecuteFunction and return the proxy's result, while StageDevices and
 * ConfirmStagingStates go through ExecuteAction.
 */
using System;
using System.Collections.Generic;
using Velvenor.ZenveVik.Management.Common.Staging;
using Velvenor.ZenveVik.Management.Wcf;

namespace Velvenor.ZenveVik.Management.Client
{
    internal class StagingManager : AbstractManager, IStagingManager
    {
        private readonly IWcfStagingManager manager;

        public StagingManager(IWcfStagingManager manager)
        {
            this.manager = manager;
        }

        public StagingStateInfo GetStagingState(int deviceID)
        {
            Func<StagingStateInfo> wcfFunction = () => manager.GetStagingState(deviceID);
            return ExecuteFunction(wcfFunction);
        }

        public ICollection<StagingSequenceStep> ListStagingSequenceSteps(int deviceID)
        {
            Func<ICollection<StagingSequenceStep>> wcfFunction = () => manager.ListStagingSequenceSteps(deviceID);
            return ExecuteFunction(wcfFunction);
        }

        public void StageDevices(IEnumerable<int> deviceIDs, bool clearPxe, bool removeFromUninstallCollection)
        {
            // deviceIDs reaches the proxy as the caller's IEnumerable, without the ToList copy
            // that SoftwareManager makes. A deferred sequence is therefore enumerated only where
            // the proxy reads it. Both flags are forwarded unchanged.
            Action wcfAction = () => manager.StageDevices(deviceIDs, clearPxe, removeFromUninstallCollection);
            ExecuteAction(wcfAction);
        }

        public void ConfirmStagingStates(IEnumerable<int> deviceIDs)
        {
            // Like StageDevices, this passes the sequence through as given and returns nothing.
            Action wcfAction = () => manager.ConfirmStagingStates(deviceIDs);
            ExecuteAction(wcfAction);
        }
    }
}
