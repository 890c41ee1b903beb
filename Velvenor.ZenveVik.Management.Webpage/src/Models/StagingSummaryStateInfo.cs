/*
 * Holds a snapshot of one device's staging run for the management web page, built from the
 * service's staging state object. ConvertFromServiceObject reads the service object and passes its
 * values to the constructor. All properties have private setters, so values are fixed once the
 * object exists. Each property carries a LocalizedDisplayName attribute that pairs a label key
 * with the NameStrings resource type.
 */
using System;
using Velvenor.ZenveVik.Management.Lang;

namespace Velvenor.ZenveVik.Management.Webpage.Models
{
    /// <summary>
    /// Summary of one device's staging run; the three times are nullable and stay null when the
    /// service has no value for them.
    /// </summary>
    public class StagingSummaryStateInfo
    {
        /// <summary>
        /// Values are stored as given with no null checks or formatting, so strings may be null or
        /// empty.
        /// </summary>
        public StagingSummaryStateInfo(string taskSequenceName, string taskSequenceID, DateTime? taskSequenceStartTime, DateTime? taskSequenceLatestStateTime, 
                                       DateTime? readyToStageTime, bool confirmedManually, string errorArgument, string errorMessage, StagingState state)
        {
            // These are the only writes to the properties in the class, so callers see the object
            // as read-only.
            TaskSequenceName = taskSequenceName;
            TaskSequenceID = taskSequenceID;
            TaskSequenceStartTime = taskSequenceStartTime;
            TaskSequenceLatestStateTime = taskSequenceLatestStateTime;
            ReadyToStageTime = readyToStageTime;
            ConfirmedManually = confirmedManually;
            ErrorArgument = errorArgument;
            ErrorMessage = errorMessage;
            State = state;
        }

        /// <summary>
        /// The label key string, not the property name, selects the display label, so renaming a
        /// property leaves its label unchanged.
        /// </summary>
        [LocalizedDisplayName("TASK_SEQUENCE_NAME", NameResourceType = typeof(Lang.Resources.NameStrings))]
        public string TaskSequenceName { get; private set; }

        [LocalizedDisplayName("TASK_SEQUENCE_ID", NameResourceType = typeof(Lang.Resources.NameStrings))]
        public string TaskSequenceID  { get; private set; }

        [LocalizedDisplayName("START_TIME", NameResourceType = typeof(Lang.Resources.NameStrings))]
        public DateTime? TaskSequenceStartTime { get; private set; }

        [LocalizedDisplayName("LAST_STATE_TIME", NameResourceType = typeof(Lang.Resources.NameStrings))]
        public DateTime? TaskSequenceLatestStateTime { get; private set; }

        [LocalizedDisplayName("READY_TO_STAGE_TIME", NameResourceType = typeof(Lang.Resources.NameStrings))]
        public DateTime? ReadyToStageTime { get; private set; }

        /// <summary>
        /// Unlike the three times this is a plain bool, so it has no separate "no value" case and
        /// must always be supplied.
        /// </summary>
        [LocalizedDisplayName("CONFIRMED_MANUALLY", NameResourceType = typeof(Lang.Resources.NameStrings))]
        public bool ConfirmedManually { get; private set; }

        [LocalizedDisplayName("ERROR_ARGUMENT", NameResourceType = typeof(Lang.Resources.NameStrings))]
        public string ErrorArgument { get; private set; }

        [LocalizedDisplayName("ERROR_MESSAGE", NameResourceType = typeof(Lang.Resources.NameStrings))]
        public string ErrorMessage { get; private set; }

        /// <summary>
        /// State uses the web project's StagingState type, which is why ConvertFromServiceObject
        /// casts the service value.
        /// </summary>
        [LocalizedDisplayName("STATE", NameResourceType = typeof(Lang.Resources.NameStrings))]
        public StagingState State { get; private set; }

        /// <summary>
        /// If the service type is a reference type and stagingStateInfo is null, the first member
        /// access throws a NullReferenceException, since there is no null check before the fields
        /// are read.
        /// </summary>
        public static StagingSummaryStateInfo ConvertFromServiceObject(Common.Staging.StagingStateInfo stagingStateInfo)
        {
            // LatestMessageTime becomes TaskSequenceLatestStateTime and SequenceStartTime becomes
            // TaskSequenceStartTime; State is passed through without an enum conversion.
            return new StagingSummaryStateInfo(stagingStateInfo.TaskSequenceName, stagingStateInfo.TaskSequenceID, stagingStateInfo.SequenceStartTime, 
                                               stagingStateInfo.LatestMessageTime, stagingStateInfo.ReadyToStageTime, stagingStateInfo.ConfirmedManually, 
                                               stagingStateInfo.ErrorArgument, stagingStateInfo.ErrorMessage, (StagingState)stagingStateInfo.State);
        }
    }
}
