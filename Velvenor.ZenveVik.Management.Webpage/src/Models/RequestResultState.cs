/*
 * Reports whether a request succeeded or failed; Success is zero and so is the default.
 */
using System.Web;

namespace Velvenor.ZenveVik.Management.Webpage.Models
{
    public enum RequestResultState
    {
        Success = 0,
        Error = 1
    }
}
