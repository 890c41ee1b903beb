/*
 * Marks software as required or available for deployment; values start at 1, so a
 * default-initialized field holds 0, which names no member.
 */
using System.Web;

using Velvenor.ZenveVik.Management.Lang;
using Velvenor.ZenveVik.Management.Lang.Resources;

namespace Velvenor.ZenveVik.Management.Webpage.Models
{
    public enum SoftwareDeploymentIntent
    {
        [LocalizedDescription("SOFTWAREDEPLOYMENTINTENT_REQUIRED", NameResourceType = typeof(EnumStrings))]
        Required    = 1,
        [LocalizedDescription("SOFTWAREDEPLOYMENTINTENT_AVAILABLE", NameResourceType = typeof(EnumStrings))]
        Available   = 2
    }
}
