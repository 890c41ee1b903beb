using System;
using System.Runtime.Serialization;

namespace Velvenor.ZenveVik.Management.Common.Staging
{
    /// <summary>
    /// Represents a step in a client side task sequence.
    /// </summary>
    [DataContract]
    public class StagingSequenceStep
    {
        /// <summary>
        /// Creates a new instance of <see cref="StagingSequenceStep"/>.
        /// </summary>
        public StagingSequenceStep()
        {
        }

        /// <summary>
        /// Gets or sets the execution time. This is the Step or Group start time as calculated:
        /// <c>Group start time = Task sequence start time + Sum of retry delays for all previous groups + Sum of continue on error options for all previous steps
        /// Step start time = Group start time + Sum of retry delays for all previous steps</c>
        /// </summary>
        [DataMember]
        public DateTime ExecutionTime { get; set; }

        /// <summary>
        /// Gets or sets the order within the execution sequence.
        /// </summary>
        [DataMember]
        public int StepNo { get; set; }

        /// <summary>
        /// Gets or sets the name of the task sequence group which this step belongs to.
        /// </summary>
        /// <remarks>This can be <c>null</c> in case a step is not part of a task sequence group.</remarks>
        [DataMember]
        public string GroupName { get; set; }

        /// <summary>
        /// Gets or sets the name of the step.
        /// </summary>
        [DataMember]
        public string ActionName { get; set; }

        /// <summary>
        /// Gets or sets the state of the step.
        /// </summary>
        [DataMember]
        public StagingSequenceStepState StepState { get; set; }

        /// <summary>
        /// Gets or sets the type of step.
        /// </summary>
        [DataMember]
        public StagingSequenceStepType StepType { get; set; }

        /// <summary>
        /// Gets or sets the exit code for a specific step.
        /// </summary>
        [DataMember]
        public Int32 ExitCode { get; set; }

        /// <summary>
        /// Gets the exit code as a hexadecimal formatted string.
        /// </summary>
        public string ExitCodeHex
        {
            get
            {
                // Formats as "0x" plus uppercase hex, e.g. ExitCode 255 gives "0xFF". It has no
                // DataMember, so it is recomputed on each side from ExitCode.
                return ExitCode.AsHexString();
            }
        }

        /// <summary>
        /// Gets or sets the description of the exit code.
        /// </summary>
        [DataMember]
        public string ExitCodeDescription { get; set; }

        /// <summary>
        /// Gets or sets the status message ID, used on the client side to report task step messages.
        /// </summary>
        [DataMember]
        public Int32 StatusMessageID { get; set; }

        /// <summary>
        /// Gets or sets the description of the task execution step.
        /// </summary>
        [DataMember]
        public string StatusMessage { get; set; }

        /// <summary>
        /// Gets or sets the action output for the step in case the action was reported back.
        /// </summary>
        [DataMember]
        public string ActionOutput { get; set; }
    }
}
