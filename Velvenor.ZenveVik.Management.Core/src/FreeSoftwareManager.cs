using Velvenor.ZenveVik.Management.Common.Software;
using Velvenor.ZenveVik.Management.Sccm;

namespace Velvenor.ZenveVik.Management.Core
{
    /// <summary>
    /// Software manager for the Free edition: no deployment states are refreshed from the
    /// configuration manager, and every device reports the Success summary state.
    /// </summary>
    internal class FreeSoftwareManager : SoftwareManager
    {
        public FreeSoftwareManager(string dbConnection, SoftwareManagerConfig softwareManagerConfig
            , ISccmProxy sccmProxy
            , ILoggerInternal logger, IPermissionManagerInternal permissionManager
            , IUserInfoReader userInfoReader, ISoftwareStateFactory softwareStateFactory)
            : base(dbConnection, softwareManagerConfig, sccmProxy, logger, permissionManager, userInfoReader, softwareStateFactory)
        {
        }

        /// <summary>
        /// Empty on purpose, so no background processing is started or stopped in this mode.
        /// </summary>
        protected override void Start()
        {
        }

        protected override void Stop()
        {
        }

        /// <summary>
        /// The stored states are ignored, as in the Free software state factory.
        /// </summary>
        protected override SoftwareSummaryState DoCreateSoftwareSummaryState(int deploymentState, int assignmentState)
        {
            return SoftwareSummaryState.Success;
        }
    }
}
