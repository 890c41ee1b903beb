/*
 * Translates an integer step state into StagingSequenceStepState; only 1, 2 and 3 carry a meaning.
 */
using Velvenor.ZenveVik.Management.Common.Staging;

namespace Velvenor.ZenveVik.Management.Core
{
    public static class StagingSequenceStepStateConverter
    {
        public static StagingSequenceStepState GetStagingSequenceStepState(int stepState)
        {
            switch (stepState)
            {
                case 1: return StagingSequenceStepState.Skipped;
                case 2: return StagingSequenceStepState.Error;
                case 3: return StagingSequenceStepState.Success;
                // Any other value, including 0 and negatives, becomes Unknown instead of failing.
                default: return StagingSequenceStepState.Unknown;
            }
        }
    }
}
