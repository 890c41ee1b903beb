/*
 * Rates the outcome of one staging step as success, warning or error.
 */
using System.Web;
using Velvenor.ZenveVik.Management.Lang.Resources;
using Velvenor.ZenveVik.Management.Lang;

namespace Velvenor.ZenveVik.Management.Webpage.Models
{
    public enum StagingStepState
    {
        /// <summary>
        /// Unknown is zero and has no LocalizedDescription, unlike the other three members.
        /// </summary>
        Unknown = 0,
        [LocalizedDescription("SUCCESS", NameResourceType = typeof(EnumStrings))]
        Success = 1,
        [LocalizedDescription("WARNING", NameResourceType = typeof(EnumStrings))]
        Warning = 2,
        [LocalizedDescription("ERROR", NameResourceType = typeof(EnumStrings))]
        Error = 3
    }
}
