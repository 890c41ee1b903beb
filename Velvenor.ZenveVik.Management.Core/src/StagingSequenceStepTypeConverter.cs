/*
 * Translates a status message ID, together with the step number, into the step type it reports.
 * Only one ID depends on the step number; unlisted IDs give None rather than an error.
 */
using Velvenor.ZenveVik.Management.Common.Staging;

namespace Velvenor.ZenveVik.Management.Core
{
    public static class StagingSequenceStepTypeConverter
    {
        public static StagingSequenceStepType GetStagingSequenceStepType(int statusMessageID, int stepNo)
        {
            switch (statusMessageID)
            {
                case 11120: return StagingSequenceStepType.Application;
                case 11128: return StagingSequenceStepType.Dism;
                case 11122: return StagingSequenceStepType.Reboot;
                case 11130: return StagingSequenceStepType.PackageContent;
                case 11125: return StagingSequenceStepType.PackageInstall;
                case 11138: return StagingSequenceStepType.RunCommand;
                // This ID marks a restart when the step number is 0 and an ordinary task sequence
                // step for any other number, negatives included.
                case 11140:
                    if (stepNo == 0)
                    {
                        return StagingSequenceStepType.Restart;
                    }
                    return StagingSequenceStepType.TaskSequenceStep;
                case 11143: return StagingSequenceStepType.SoftwareInstall;
                case 11141: return StagingSequenceStepType.PolicyInstall;
                case 11142: return StagingSequenceStepType.TaskSequenceEnd;
                default: return StagingSequenceStepType.None;
            }
        }
    }
}
