/*
 * Turns a service-layer software state into a read-only web model through the static converter,
 * the only way to create one because the constructor is private. ResourceType is supplied by the
 * caller rather than read from the service object.
 */
namespace Velvenor.ZenveVik.Management.Webpage.Models
{
    public class SoftwareStateInfo
    {
        private SoftwareStateInfo()
        {

        }

        public ResourceType ResourceType { get; private set; }

        public SoftwareState SummaryState { get; private set; }

        public SoftwareAssignmentResourceStateInfo SoftwareAssignmentStateInfo { get; private set; }

        public SoftwareDeploymentResourceStateInfo DeviceSoftwareDeploymentStateInfo { get; private set; }

        public SoftwareDeploymentResourceStateInfo UserSoftwareDeploymentStateInfo { get; private set; }

        public static SoftwareStateInfo ConvertFromServiceObject(Common.Software.SoftwareStateInfo stateInfo, ResourceType resourceType)
        {
            return new SoftwareStateInfo
            {
                ResourceType = resourceType,
                SummaryState = EnumConverter.ConvertToWebpageEnum(stateInfo.SummaryState),
                SoftwareAssignmentStateInfo = SoftwareAssignmentResourceStateInfo.ConvertFromServiceObject(stateInfo.DeviceSoftwareAssignmentSummaryState),
                DeviceSoftwareDeploymentStateInfo = SoftwareDeploymentResourceStateInfo.ConvertFromServiceObject(stateInfo.DeviceSoftwareDeploymentSummaryState),
                UserSoftwareDeploymentStateInfo = SoftwareDeploymentResourceStateInfo.ConvertFromServiceObject(stateInfo.UserSoftwareDeploymentSummaryState)
            };
        }
    }
}
