/*
 * Tells a process's output apart from its error output; Output is zero.
 */
using System.Web;
using Velvenor.ZenveVik.Management.Lang;
using Velvenor.ZenveVik.Management.Lang.Resources;

namespace Velvenor.ZenveVik.Management.Webpage.Models
{
    public enum ProcessOutputType
    {
        Output = 0,
        Error = 1
    }
}
