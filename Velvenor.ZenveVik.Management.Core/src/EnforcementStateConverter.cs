using Velvenor.ZenveVik.Management.Common.Software;

namespace Velvenor.ZenveVik.Management.Core
{
    /// <summary>
    /// Maps SCCM enforcement state codes to deployment enforcement states.
    /// </summary>
    public static class EnforcementStateConverter
    {
        /// <summary>
        /// The code's thousand decides: 1xxx Success, 2xxx InProgress, 3xxx RequirementsNotMet,
        /// 4xxx Unknown, 5xxx Error. No code gives None, any other code Unknown.
        /// </summary>
        public static DeploymentEnforcementState GetEnforcementState(short? sccmEnforcementState)
        {
            if (!sccmEnforcementState.HasValue)
            {
                return DeploymentEnforcementState.None;
            }

            switch (sccmEnforcementState.Value / 1000)
            {
                case 1: return DeploymentEnforcementState.Success;
                case 2: return DeploymentEnforcementState.InProgress;
                case 3: return DeploymentEnforcementState.RequirementsNotMet;
                case 5: return DeploymentEnforcementState.Error;
                default: return DeploymentEnforcementState.Unknown;
            }
        }
    }
}
