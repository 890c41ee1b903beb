/*
 * Names a status message's kind, milestone or audit; Unknown is zero.
 */
using System.Web;

namespace Velvenor.ZenveVik.Management.Webpage.Models
{
    public enum StatusViewerMessageType
    {
        Unknown = 0,
        Milestone = 1,
        Audit = 2
    }
}
