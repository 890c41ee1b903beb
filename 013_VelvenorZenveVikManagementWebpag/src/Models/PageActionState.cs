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
        NoPermission = 3
    }
}
