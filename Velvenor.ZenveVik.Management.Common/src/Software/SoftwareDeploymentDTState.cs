/*
 * Serializable status of one deployment type within a deployment: its names, last status time,
 * enforcement state, exit code details, and a list of requirements that were not met. The list
 * lives in a private serialized field, can be read only as a sequence, and grows only through
 * AddRequirementNotMet.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Velvenor.ZenveVik.Management.Common.Software
{
    [DataContract]
    public class SoftwareDeploymentDTState
    {
        /// <summary>
        /// Serialized as a private field so the list travels with the contract, while callers can
        /// only append to it through AddRequirementNotMet.
        /// </summary>
        [DataMember]
        private List<DeploymentTypeRequirement> requirementsNotMet;

        public SoftwareDeploymentDTState()
        {
            // Starts empty so RequirementsNotMet and AddRequirementNotMet work on a newly
            // constructed instance.
            this.requirementsNotMet = new List<DeploymentTypeRequirement>();
        }

        [DataMember]
        public String DeploymentTypeName { get; set; }

        [DataMember]
        public String DeploymentTypeModelName { get; set; }

        [DataMember]
        public DateTime? LastStatusTime { get; set; }

        [DataMember]
        public bool? IsLastStatusFromLatestRevision { get; set; }

        [DataMember]
        public int? EnforcementStateCode { get; set; }

        [DataMember]
        public String EnforcementStateDescription { get; set; }

        [DataMember]
        public DeploymentEnforcementState EnforcementState { get; set; }

        [DataMember]
        public int? ExitCode { get; set; }

        /// <summary>
        /// Computed on each read from ExitCode through AsHexString, and not serialized.
        /// </summary>
        public String ExitCodeHex
        {
            get
            {
                return this.ExitCode.AsHexString();
            }
        }

        [DataMember]
        public String ExitCodeDescription { get; set; }

        [DataMember]
        public ExitCodeType ExitCodeDTType { get; set; }

        [DataMember]
        public String ExitCodeDTName { get; set; }

        [DataMember]
        public String ExitCodeDTDescription { get; set; }

        /// <summary>
        /// Returns the live list typed as a sequence, so later additions also show up through a
        /// reference taken earlier.
        /// </summary>
        public IEnumerable<DeploymentTypeRequirement> RequirementsNotMet
        {
            get 
            { 
                return this.requirementsNotMet;
            }
        }

        public void AddRequirementNotMet(DeploymentTypeRequirement deploymentTypeRequirement)
        {
            // Appends without any checks, so duplicates and null are stored as given.
            this.requirementsNotMet.Add(deploymentTypeRequirement);
        }
    }
}
