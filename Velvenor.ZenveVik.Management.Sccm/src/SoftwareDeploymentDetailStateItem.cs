namespace Velvenor.ZenveVik.Management.Sccm
{
    using System;

    /// <summary>
    /// The state of one application deployment for a device or user. Nullable members stay null
    /// when the source row has no value.
    /// </summary>
    public class SoftwareDeploymentDetailStateItem
    {
        public SoftwareDeploymentDetailStateItem()
        {

        }

        public int AssignmentID { get; set; }

        public string ApplicationName { get; set; }

        public string ApplicationModelName { get; set; }

        public int DeploymentAction { get; set; }

        public int DeploymentIntent { get; set; }

        public string CollectionName { get; set; }

        public string CollectionID { get; set; }

        public int CollectionRelationType { get; set; }

        /// <summary>
        /// Raw enforcement state code. The matching readable text is kept in the description
        /// property below.
        /// </summary>
        public short? ApplicationEnforcementState { get; set; }

        public string ApplicationEnforcementStateDescription { get; set; }

        public DateTime? LastStatusTime { get; set; }

        public bool? IsLastStatusFromLatestRevision { get; set; }
    }
}
