/*
 * Lists the states a page action can take as explicit integers 0 to 14, mostly in adjacent
 * opposing pairs such as Enabled and Disabled.
 */
using System.Web;

namespace Velvenor.ZenveVik.Management.Webpage.Models
{
    /// <summary>
    /// Unknown = 0 keeps the default distinct from Enabled.
    /// </summary>
    public enum PageActionState
    {
        Unknown = 0,
        Enabled = 1,
        Disabled = 2,
        NoPermission = 3,
        Visible = 4,
        DeniedNotVisible = 5,
        Active = 6,
        Inactive = 7,
        Hidden = 8,
        Allow = 9,
        Forbid = 10,
        Accessible = 11,
        Inaccessible = 12,
        /// <summary>
        /// Each of the last two members encodes a lock state and a selection state together.
        /// </summary>
        NotLockedAndSelected = 13,
        LockedAndDeselected = 14
    }
}
