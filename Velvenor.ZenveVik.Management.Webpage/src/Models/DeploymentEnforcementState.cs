/*
 * Enforcement state of a deployment, each member localized through EnumStrings, with implicit
 * values 0 to 5 in declaration order.
 */
using Velvenor.ZenveVik.Management.Lang;
using Velvenor.ZenveVik.Management.Lang.Resources;

namespace Velvenor.ZenveVik.Management.Webpage.Models {
    public enum DeploymentEnforcementState {
        /// <summary>
        /// None is 0, so an unset field of this type reads as None; reordering members changes
        /// every stored number.
        /// </summary>
        [LocalizedDescription("DEPLOYMENTENFORCEMENTSTATE_NONE", NameResourceType = typeof(EnumStrings))]
        None,
        [LocalizedDescription("DEPLOYMENTENFORCEMENTSTATE_SUCCESS", NameResourceType = typeof(EnumStrings))]
        Success,
        [LocalizedDescription("DEPLOYMENTENFORCEMENTSTATE_INPROGRESS", NameResourceType = typeof(EnumStrings))]
        InProgress,
        [LocalizedDescription("DEPLOYMENTENFORCEMENTSTATE_REQUIREMENTSNOTMET", NameResourceType = typeof(EnumStrings))]
        RequirementsNotMet,
        [LocalizedDescription("DEPLOYMENTENFORCEMENTSTATE_UNKNOWN", NameResourceType = typeof(EnumStrings))]
        Unknown,
        [LocalizedDescription("DEPLOYMENTENFORCEMENTSTATE_ERROR", NameResourceType = typeof(EnumStrings))]
        Error
    }
}
