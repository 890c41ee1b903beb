/*
 * Describes one executed step of a task sequence. It holds the step number, group and action
 * names, state, exit code and status message, and the step's output text.
 */
namespace Velvenor.ZenveVik.Management.Sccm
{
    using System;

    public class StagingSequenceStepItem
    {
        public StagingSequenceStepItem()
        {

        }

        public string TaskSequenceName { get; set; }

        public string TaskSequenceID { get; set; }

        /// <summary>
        /// Non-nullable, so an unset value is DateTime.MinValue, not null.
        /// </summary>
        public DateTime ExecutionTime { get; set; }

        public int StepNo { get; set; }

        public string GroupName { get; set; }

        public string ActionName { get; set; }

        public int StepState { get; set; }

        public int ExitCode { get; set; }

        public string ExitCodeDescription { get; set; }

        public int StatusMessageID { get; set; }

        public string StatusMessage { get; set; }

        public string ActionOutput { get; set; }
    }
}
