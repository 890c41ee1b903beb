/*
 * Serializable status of one application deployment for a user and device pair: the assignment ID,
 * the application names, the deployment action and intent, the target collection, the enforcement
 * state with its code and description, and the last status time. Nullable members let the code,
 * the time and the latest-revision flag be absent.
 */
using System;
using System.Runtime.Serialization;

namespace Velvenor.ZenveVik.Management.Common.Software
{
    [DataContract]
    public class SoftwareDeploymentState
    {
        public SoftwareDeploymentState() 
        {
        }

        [DataMember]
        public int AssignmentID { get; set; }

        [DataMember]
        public UserDeviceRelation UserDeviceRelation { get; set; }

        [DataMember]
        public String ApplicationName { get; set; }

        [DataMember]
        public String ApplicationModelName { get; set; }

        [DataMember]
        public SoftwareAction DeploymentAction { get; set; }

        [DataMember]
        public SoftwareDeploymentIntent DeploymentIntent { get; set; }

        [DataMember]
        public String CollectionID { get; set; }

        [DataMember]
        public String CollectionName { get; set; }

        [DataMember]
        public int? EnforcementStateCode { get; set; }

        [DataMember]
        public String EnforcementStateDescription { get; set; }

        [DataMember]
        public DeploymentEnforcementState EnforcementState { get; set; }

        [DataMember]
        public DateTime? LastStatusTime { get; set; }

        [DataMember]
        public bool? IsLastStatusFromLatestRevision { get; set; } 
    }
}
