/*
 * Gives a summary state (unknown, none, not completed, completed, error or no device allocated),
 * each keyed into EnumStrings.
 */
using System.Web;
using Velvenor.ZenveVik.Management.Lang;
using Velvenor.ZenveVik.Management.Lang.Resources;

namespace Velvenor.ZenveVik.Management.Webpage.Models
{
    public enum SummaryState
    {
        /// <summary>
        /// Unknown is zero, so an unset field reads as Unknown and not as None.
        /// </summary>
        [LocalizedDescription("SUMMARYSTATE_UNKNOWN", NameResourceType = typeof(EnumStrings))]
        Unknown = 0,        
        [LocalizedDescription("SUMMARYSTATE_NONE", NameResourceType = typeof(EnumStrings))]
        None = 1,
        [LocalizedDescription("SUMMARYSTATE_NOTCOMPLETED", NameResourceType = typeof(EnumStrings))]
        NotCompleted = 2,
        [LocalizedDescription("SUMMARYSTATE_COMPLETED", NameResourceType = typeof(EnumStrings))]
        Completed = 3,
        [LocalizedDescription("SUMMARYSTATE_ERROR", NameResourceType = typeof(EnumStrings))]
        Error = 4,
        /// <summary>
        /// NoDeviceAllocated is 5 and comes after Error, so a value above Error is not an error
        /// member.
        /// </summary>
        [LocalizedDescription("SUMMARYSTATE_NO_DEVICE_ALLOCATED", NameResourceType = typeof(EnumStrings))]
        NoDeviceAllocated = 5
    }
}
