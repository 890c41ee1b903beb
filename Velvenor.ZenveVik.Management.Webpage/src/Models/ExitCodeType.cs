/*
 * Classifies a process exit code as success, failure, fast retry, hard or soft reboot, or unknown,
 * each with an EnumStrings key.
 */
using System.Web;
using Velvenor.ZenveVik.Management.Lang;
using Velvenor.ZenveVik.Management.Lang.Resources;

namespace Velvenor.ZenveVik.Management.Webpage.Models
{
    public enum ExitCodeType
    {
        /// <summary>
        /// The members start at 1, so an unassigned field holds 0 and matches none of them; Unknown
        /// is 6, not zero.
        /// </summary>
        [LocalizedDescription("EXITCODETYPE_SUCCESS", NameResourceType = typeof(EnumStrings))]
        Success = 1,
        [LocalizedDescription("EXITCODETYPE_FAILURE", NameResourceType = typeof(EnumStrings))]
        Failure = 2,
        [LocalizedDescription("EXITCODETYPE_FASTRETRY", NameResourceType = typeof(EnumStrings))]
        FastRetry = 3,
        [LocalizedDescription("EXITCODETYPE_HARDREBOOT", NameResourceType = typeof(EnumStrings))]
        HardReboot = 4,      
        [LocalizedDescription("EXITCODETYPE_SOFTREBOOT", NameResourceType = typeof(EnumStrings))]
        SoftReboot = 5,
        [LocalizedDescription("EXITCODETYPE_UNKNOWN", NameResourceType = typeof(EnumStrings))]
        Unknown = 6
    }
}
