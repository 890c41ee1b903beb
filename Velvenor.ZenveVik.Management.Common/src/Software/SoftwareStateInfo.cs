/*
 * Serializable software state of one resource: the resource itself, an overall summary state, and
 * three nested summaries for device assignments, device deployments and user deployments. Equality
 * is structural and handles nulls: each nested member must be null on both sides or equal by its
 * own Equals, so comparing two infos also compares the summary types beside it. GetHashCode
 * mirrors this, treating a null member as 0.
 */
using System;
using System.Runtime.Serialization;

namespace Velvenor.ZenveVik.Management.Common.Software
{
    [DataContract]
    public class SoftwareStateInfo
    {
        public SoftwareStateInfo()
        {
        }

        [DataMember]
        public ResourceInfo Resource { get; set; }

        [DataMember]
        public SoftwareSummaryState SummaryState { get; set; }

        [DataMember]
        public SoftwareAssignmentSummaryState DeviceSoftwareAssignmentSummaryState { get; set; }

        [DataMember]
        public SoftwareDeploymentSummaryState DeviceSoftwareDeploymentSummaryState { get; set; }

        [DataMember]
        public SoftwareDeploymentSummaryState UserSoftwareDeploymentSummaryState { get; set; }
        
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            SoftwareStateInfo softwareStateInfo = obj as SoftwareStateInfo;
            if (softwareStateInfo == null)
            {
                return false;
            }

            // For each reference member, null on both sides counts as a match and null on one side
            // as a mismatch; otherwise the member's Equals decides. SummaryState is a plain value
            // comparison.
            if (((this.Resource == null && softwareStateInfo.Resource == null) || (this.Resource != null && softwareStateInfo.Resource != null && this.Resource.Equals(softwareStateInfo.Resource)))
                && this.SummaryState == softwareStateInfo.SummaryState
                && ((this.DeviceSoftwareAssignmentSummaryState == null && softwareStateInfo.DeviceSoftwareAssignmentSummaryState == null) || (this.DeviceSoftwareAssignmentSummaryState != null && softwareStateInfo.DeviceSoftwareAssignmentSummaryState != null && this.DeviceSoftwareAssignmentSummaryState.Equals(softwareStateInfo.DeviceSoftwareAssignmentSummaryState)))
                && ((this.DeviceSoftwareDeploymentSummaryState == null && softwareStateInfo.DeviceSoftwareDeploymentSummaryState == null) || (this.DeviceSoftwareDeploymentSummaryState != null && softwareStateInfo.DeviceSoftwareDeploymentSummaryState != null && this.DeviceSoftwareDeploymentSummaryState.Equals(softwareStateInfo.DeviceSoftwareDeploymentSummaryState)))
                && ((this.UserSoftwareDeploymentSummaryState == null && softwareStateInfo.UserSoftwareDeploymentSummaryState == null) || (this.UserSoftwareDeploymentSummaryState != null && softwareStateInfo.UserSoftwareDeploymentSummaryState != null && this.UserSoftwareDeploymentSummaryState.Equals(softwareStateInfo.UserSoftwareDeploymentSummaryState))))
            {
                return true;
            }

            return false;
        }

        public override int GetHashCode()
        {
            // Combines the same five members that Equals compares, using 0 for null so a missing
            // member never throws. The summary hashes come from their own overrides, which keeps
            // equal infos on equal hashes.
            return (this.Resource != null ? this.Resource.GetHashCode() : 0)
                ^ this.SummaryState.GetHashCode()
                ^ (this.DeviceSoftwareAssignmentSummaryState != null ? this.DeviceSoftwareAssignmentSummaryState.GetHashCode() : 0)
                ^ (this.DeviceSoftwareDeploymentSummaryState != null ? this.DeviceSoftwareDeploymentSummaryState.GetHashCode() : 0)
                ^ (this.UserSoftwareDeploymentSummaryState != null ? this.UserSoftwareDeploymentSummaryState.GetHashCode() : 0);
        }
    }
}
