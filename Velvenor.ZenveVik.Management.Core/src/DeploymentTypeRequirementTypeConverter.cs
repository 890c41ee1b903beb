using Velvenor.ZenveVik.Management.Common.Software;

namespace Velvenor.ZenveVik.Management.Core
{
    public static class DeploymentTypeRequirementTypeConverter
    {
        /// <summary>
        /// Codes 3 to 5 map to GlobalCondition, Dependency and Supersedence. Any other value,
        /// including none, gives Unknown.
        /// </summary>
        public static DeploymentTypeRequirementType GetDeploymentTypeRequirementType(int? requirementType)
        {
            switch (requirementType)
            {
                case 3: return DeploymentTypeRequirementType.GlobalCondition;
                case 4: return DeploymentTypeRequirementType.Dependency;
                case 5: return DeploymentTypeRequirementType.Supersedence;
                default: return DeploymentTypeRequirementType.Unknown;
            }
        }
    }
}
