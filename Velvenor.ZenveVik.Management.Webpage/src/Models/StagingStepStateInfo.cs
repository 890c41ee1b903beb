/*
 * Holds one step of a staging sequence for display. The web model is built from a service step
 * record. ConvertFromServiceObject maps the service enums to web enums and passes every field to
 * the constructor. The constructor cleans the status message and the action output before storing
 * them. Every property has a private setter, so the values are fixed once the constructor has run.
 * Most properties carry localized display names for the views. StateDescription is the one
 * computed property.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Web;
using Velvenor.ZenveVik.Management.Lang;

namespace Velvenor.ZenveVik.Management.Webpage.Models
{
    public class StagingStepStateInfo
    {
        public StagingStepStateInfo(DateTime executionTime, int number, StagingStepType type, string groupName,
            string actionName, int exitCode, string exitCodeHex, string exitCodeDescription, 
            int statusMessageID, string statusMessage, string actionOutput, StagingStepState state)
        {
            // A new Guid is made for each instance, so two objects built from the same service
            // step still get different Guids.
            Guid = Guid.NewGuid();
            ExecutionTime = executionTime;
            Number = number;
            Type = type;
            GroupName = groupName;
            ActionName = actionName;
            ExitCode = exitCode;
            ExitCodeHex = exitCodeHex;
            ExitCodeDescription = exitCodeDescription;
            StatusMessageID = statusMessageID;
            StatusMessage = PrepareStatusMessage(statusMessage);
            ActionOutput = PrepareActionOutput(actionOutput);
            State = state;
        }

        public Guid Guid { get; private set; }

        [LocalizedDisplayName("EXECUTION_TIME", NameResourceType = typeof(Lang.Resources.NameStrings))]
        public DateTime ExecutionTime { get; private set; }

        [LocalizedDisplayName("NUMBER", NameResourceType = typeof(Lang.Resources.NameStrings))]
        public int Number { get; private set; }

        public StagingStepType Type { get; private set; }

        [LocalizedDisplayName("GROUP_NAME", NameResourceType = typeof(Lang.Resources.NameStrings))]
        public string GroupName { get; private set; }

        [LocalizedDisplayName("ACTION_NAME", NameResourceType = typeof(Lang.Resources.NameStrings))]
        public string ActionName { get; private set; }

        [LocalizedDisplayName("EXIT_CODE", NameResourceType = typeof(Lang.Resources.NameStrings))]
        public int ExitCode { get; private set; }

        /// <summary>
        /// ExitCode, ExitCodeHex and ExitCodeDescription all use the EXIT_CODE label, so a view
        /// shows the same heading for all three.
        /// </summary>
        [LocalizedDisplayName("EXIT_CODE", NameResourceType = typeof(Lang.Resources.NameStrings))]
        public string ExitCodeHex { get; private set; }

        [LocalizedDisplayName("EXIT_CODE", NameResourceType = typeof(Lang.Resources.NameStrings))]
        public string ExitCodeDescription { get; private set; }

        [LocalizedDisplayName("STATUS_MESSAGE_ID", NameResourceType = typeof(Lang.Resources.NameStrings))]
        public int StatusMessageID { get; private set; }

        [LocalizedDisplayName("STATUS_MESSAGE", NameResourceType = typeof(Lang.Resources.NameStrings))]
        public string StatusMessage { get; private set; }

        [LocalizedDisplayName("ACTION_OUTPUT", NameResourceType = typeof(Lang.Resources.NameStrings))]
        public string ActionOutput { get; private set; }

        [LocalizedDisplayName("STATE", NameResourceType = typeof(Lang.Resources.NameStrings))]
        public StagingStepState State { get; private set; }

        /// <summary>
        /// This is worked out from State on every read, so it always matches State.
        /// </summary>
        [LocalizedDisplayName("STATE", NameResourceType = typeof(Lang.Resources.NameStrings))]
        public string StateDescription { get { return State.ToDescription(); } }

        public static StagingStepStateInfo ConvertFromServiceObject(Common.Staging.StagingSequenceStep stagingSequenceStep)
        {
            return new StagingStepStateInfo(stagingSequenceStep.ExecutionTime, stagingSequenceStep.StepNo, EnumConverter.ConvertToWebpageEnum(stagingSequenceStep.StepType), stagingSequenceStep.GroupName,
                    stagingSequenceStep.ActionName, stagingSequenceStep.ExitCode, stagingSequenceStep.ExitCodeHex, stagingSequenceStep.ExitCodeDescription, 
                    stagingSequenceStep.StatusMessageID, stagingSequenceStep.StatusMessage, stagingSequenceStep.ActionOutput, EnumConverter.ConvertToWebpageEnum(stagingSequenceStep.StepState));
        }

        /// <summary>
        /// Returns null or empty input unchanged. Otherwise it removes two leading phrases and then
        /// capitalises the first character, so "The task sequence execution engine failed" becomes
        /// "failed" and then "Failed".
        /// </summary>
        private string PrepareStatusMessage(string statusMessage)
        {
            var result = statusMessage;

            if (!string.IsNullOrEmpty(statusMessage))
            {
                try
                {
                    // The longer phrase is removed first; doing it the other way round would leave
                    // "execution engine " behind.
                    result = statusMessage.Replace("The task sequence execution engine ", string.Empty).Replace("The task sequence ", string.Empty);
                    // If the removals leave an empty string, Substring(0, 1) throws, and the catch
                    // returns the stripped text as it stands. ToUpper uses the current culture.
                    result = result.Substring(0, 1).ToUpper() + result.Substring(1);
                }
                catch { /* Ignore all exceptions in this case just return result that is prepared at that moment */ }
            }

            return result;
        }

        private string PrepareActionOutput(string actionOutput)
        {
            if (string.IsNullOrEmpty(actionOutput))
            {
                return actionOutput;
            }

            // Encoding comes before the "<br />" insertion so the inserted tags are not escaped
            // themselves. Any "\r" characters are kept as they are.
            return HttpUtility.HtmlEncode(actionOutput).Replace("\n", "<br />");
        }
    }
}
