/*
 * Gives the summary staging state of a device: preparing, ready, in progress and completed,
 * followed by four error kinds (job, timeout, general and finalize), with Unknown and None below
 * them. Each member is keyed into EnumStrings.
 */
using System.Web;
using Velvenor.ZenveVik.Management.Lang;
using Velvenor.ZenveVik.Management.Lang.Resources;

namespace Velvenor.ZenveVik.Management.Webpage.Models
{
    public enum StagingState
    {
        /// <summary>
        /// Unknown is zero and so is the default; None is 1.
        /// </summary>
        [LocalizedDescription("STAGINGSUMMARYSTATE_UNKNOWN", NameResourceType = typeof(EnumStrings))]
        Unknown     = 0,
        [LocalizedDescription("STAGINGSUMMARYSTATE_NONE", NameResourceType = typeof(EnumStrings))]
        None = 1,
        [LocalizedDescription("STAGINGSUMMARYSTATE_PREPARINGFORSTAGING", NameResourceType = typeof(EnumStrings))]
        PreparingForStaging = 2,
        [LocalizedDescription("STAGINGSUMMARYSTATE_READYTOSTAGE", NameResourceType = typeof(EnumStrings))]
        ReadyToStage = 3,
        [LocalizedDescription("STAGINGSUMMARYSTATE_STAGINGINPROGESS", NameResourceType = typeof(EnumStrings))]
        StagingInProgress  = 4,
        [LocalizedDescription("STAGINGSUMMARYSTATE_STAGINGCOMPLETED", NameResourceType = typeof(EnumStrings))]
        StagingCompleted = 5,
        /// <summary>
        /// Values 6 to 9 are all error members, so, as the members stand, a value of
        /// StagingJobError or higher is one of the error states.
        /// </summary>
        [LocalizedDescription("STAGINGSUMMARYSTATE_STAGINGJOBERROR", NameResourceType = typeof(EnumStrings))]
        StagingJobError = 6,
        [LocalizedDescription("STAGINGSUMMARYSTATE_STAGINGTIMEOUTERROR", NameResourceType = typeof(EnumStrings))]
        StagingTimeoutError = 7,
        [LocalizedDescription("STAGINGSUMMARYSTATE_STAGINGERROR", NameResourceType = typeof(EnumStrings))]
        StagingError = 8,
        [LocalizedDescription("STAGINGSUMMARYSTATE_STAGINGFINALIZERROR", NameResourceType = typeof(EnumStrings))]
        StagingFinalizeError = 9
    }
}
