/*
 * Summarizes software as success, in progress, error, unknown or none, using keys prefixed
 * SOFTWARESUMMARYSTATE in EnumStrings.
 */
using System.Web;

using Velvenor.ZenveVik.Management.Lang;
using Velvenor.ZenveVik.Management.Lang.Resources;

namespace Velvenor.ZenveVik.Management.Webpage.Models
{
    public enum SoftwareState
    {
        /// <summary>
        /// Success is zero, so an unassigned field reads as Success and not as Unknown or None.
        /// </summary>
        [LocalizedDescription("SOFTWARESUMMARYSTATE_SUCCESS", NameResourceType = typeof(EnumStrings))]
        Success     = 0,
        [LocalizedDescription("SOFTWARESUMMARYSTATE_INPROGRESS", NameResourceType = typeof(EnumStrings))]
        InProgress  = 1,
        [LocalizedDescription("SOFTWARESUMMARYSTATE_ERROR", NameResourceType = typeof(EnumStrings))]
        Error       = 2,
        [LocalizedDescription("SOFTWARESUMMARYSTATE_UNKNOWN", NameResourceType = typeof(EnumStrings))]
        Unknown     = 3,
        [LocalizedDescription("SOFTWARESUMMARYSTATE_NONE", NameResourceType = typeof(EnumStrings))]        
        None        = 4
    }
}
