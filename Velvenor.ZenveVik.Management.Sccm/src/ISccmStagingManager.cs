/*
 * Declares staging calls keyed by device name: clearing PXE, reading the staging state and listing
 * sequence steps.
 */
using System;
using System.Collections.Generic;

namespace Velvenor.ZenveVik.Management.Sccm
{
    public interface ISccmStagingManager
    {
        bool ClearPxe(string deviceName);

        StagingStateItem GetStagingState(string deviceName);

        /// <summary>
        /// Steps are scoped by a collection ID and a ready-to-stage time.
        /// </summary>
        ICollection<StagingSequenceStepItem> ListStagingSequenceSteps(string deviceName, string collectionID, DateTime readyToStageTime);
    }
}
