/*
 * Lists status message severities, with Unknown at zero and All at 1.
 */
using System.Web;

namespace Velvenor.ZenveVik.Management.Webpage.Models
{
    public enum StatusViewerMessageSeverity
    {
        Unknown = 0,
        All = 1,
        Error = 2,
        Warning = 3,
        Information = 4
    }
}
