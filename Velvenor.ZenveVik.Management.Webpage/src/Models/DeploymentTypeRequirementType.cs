/*
 * Kinds of deployment-type requirement with explicit values and localized names from EnumStrings.
 */
using Velvenor.ZenveVik.Management.Lang;
using Velvenor.ZenveVik.Management.Lang.Resources;

namespace Velvenor.ZenveVik.Management.Webpage.Models {
    public enum DeploymentTypeRequirementType {
        [LocalizedDescription("DEPLOYMENTTYPEREQUIREMENTTYPE_UNKNOWN", NameResourceType = typeof(EnumStrings))]
        Unknown = 0,
        /// <summary>
        /// The values jump from 0 to 3, so casting 1 or 2 yields a value that is not a named member
        /// and has no description.
        /// </summary>
        [LocalizedDescription("DEPLOYMENTTYPEREQUIREMENTTYPE_CONDITION", NameResourceType = typeof(EnumStrings))]
        Condition = 3,
        [LocalizedDescription("DEPLOYMENTTYPEREQUIREMENTTYPE_DEPENDENCY", NameResourceType = typeof(EnumStrings))]
        Dependency = 4,
        [LocalizedDescription("DEPLOYMENTTYPEREQUIREMENTTYPE_SUPERSEDENCE", NameResourceType = typeof(EnumStrings))]
        Supersedence = 5
    }
}
