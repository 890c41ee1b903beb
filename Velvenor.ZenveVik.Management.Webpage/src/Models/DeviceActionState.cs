/*
 * Lists the states of a device action, with None at zero as the default.
 */
using System.Web;

namespace Velvenor.ZenveVik.Management.Webpage.Models
{
    public enum DeviceActionState
    {
        None = 0,
        Running = 1,
        Completed = 2,
        Error = 3
    }
}
