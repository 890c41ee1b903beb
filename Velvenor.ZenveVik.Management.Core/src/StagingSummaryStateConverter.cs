/*
 * Maps a detailed staging state, plus an optional error class, to the coarser summary state
 * reported for staging; error classes matter only once staging has reached CleanedUp, and any case
 * the switches do not cover yields StagingSummaryState.None.
 */
using Velvenor.ZenveVik.Management.Common.Staging;

namespace Velvenor.ZenveVik.Management.Core
{
    public static class StagingSummaryStateConverter
    {
        /// <summary>
        /// errorClass is read only for CleanedUp, so any value passed with another state has no
        /// effect on the result.
        /// </summary>
        public static StagingSummaryState GetStagingSummaryState(StagingState stagingState, ErrorClass? errorClass)
        {
            switch (stagingState)
            {
                case StagingState.None:
                    return StagingSummaryState.Unknown;

                case StagingState.WaitingStageJob:
                case StagingState.WaitingForCollectionMembership:
                    return StagingSummaryState.PreparingForStaging;

                case StagingState.ReadyToStage:
                    return StagingSummaryState.ReadyToStage;

                // Failed counts as still in progress here, grouped with Running and
                // WaitingCleanup, rather than being reported as an error.
                case StagingState.Running:
                case StagingState.Failed:
                case StagingState.WaitingCleanup:
                    return StagingSummaryState.StagingInProgress;

                case StagingState.Staged:
                    return StagingSummaryState.StagingCompleted;

                // For example, CleanedUp with Timeout gives StagingTimeoutError, while CleanedUp
                // with a null error class breaks out and gives None.
                case StagingState.CleanedUp:
                    if (errorClass.HasValue)
                    {
                        switch (errorClass.Value)
                        {
                            case ErrorClass.AppAvailabilityError:
                                return StagingSummaryState.StagingError;

                            case ErrorClass.ConstraintError:
                                return StagingSummaryState.ConstraintError;

                            case ErrorClass.FatalError:
                                return StagingSummaryState.FatalError;

                            case ErrorClass.Timeout:
                                return StagingSummaryState.StagingTimeoutError;
                        }
                    }

                    break;
            }

            return StagingSummaryState.None;
        }
    }
}
