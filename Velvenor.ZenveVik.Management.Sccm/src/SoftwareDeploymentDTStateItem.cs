/*
 * Carries the state of one deployment type for a software deployment. It includes its enforcement
 * state, the exit code with its descriptions, and the requirement rule and related application
 * that apply. Most value fields are nullable, so a missing value stays null instead of defaulting
 * to zero or false.
 */
namespace Velvenor.ZenveVik.Management.Sccm
{
    using System;

    public class SoftwareDeploymentDTStateItem
    {
        public SoftwareDeploymentDTStateItem()
        {

        }

        public string DeploymentTypeName { get; set; }

        public string DeploymentTypeModelName { get; set; }

        /// <summary>
        /// Null when no enforcement state is known, as distinct from a state of zero.
        /// </summary>
        public short? DeploymentTypeEnforcementState { get; set; }

        public string DeploymentTypeEnforcementStateDescription { get; set; }

        public int? ExitCode { get; set; }

        public string ExitCodeDescription { get; set; }

        public string ExitCodeDTType { get; set; }

        public string ExitCodeDTName { get; set; }

        public string ExitCodeDTDescription { get; set; }

        public int? RequirementType { get; set; }

        public string RequirementRuleName { get; set; }

        public string RequirementApplicationName { get; set; }

        public string RequirementApplicationModelName { get; set; }

        public string RequirementDeploymentTypeName { get; set; }

        public string RequirementDeploymentTypeModelName { get; set; }

        /// <summary>
        /// Null when no status time is known; otherwise it is the time of the latest status.
        /// </summary>
        public DateTime? LastStatusTime { get; set; }

        public bool? IsLastStatusFromLatestRevision { get; set; }
    }
}
