/*
 * Tells built-in device actions from custom ones; no member is zero, so the default value is
 * unnamed.
 */
using System.Web;

namespace Velvenor.ZenveVik.Management.Webpage.Models
{
    public enum DeviceActionType
    {
        BuiltIn = 1,
        Custom = 2
    }
}
