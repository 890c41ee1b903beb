namespace Velvenor.ZenveVik.Management.Common.Software
{
    /// <summary>
    /// Contains info on deployment type requirements that should be (re)evaluated.
    /// </summary>
    public class DeploymentTypeRequirement
    {
        #region ctor

        /// <summary>
        /// Initializes a new instance of the <see cref="DeploymentTypeRequirement"/> class.
        /// </summary>
        public DeploymentTypeRequirement()
        {
        }

        #endregion ctor

        /// <summary>
        /// Gets or sets the type of requirement that the data applies to.
        /// </summary>
        public DeploymentTypeRequirementType Type { get; set; }

        /// <summary>
        /// Gets or sets the requirement name. Currently only used for operating system requirements where it is
        /// on the form "Operating System Version 5.1". 
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the name property for the application that the requirement is related to.
        /// If this is specificed then the <see cref="ApplicationModelName"/> and <see cref="DeploymentTypeModelName"/>
        /// should also be specified.
        /// </summary>
        public string ApplicationName { get; set; }

        /// <summary>
        /// Gets or sets the model name property for the application.
        /// </summary>
        public string ApplicationModelName { get; set; }

        /// <summary>
        /// Gets or sets the name of the deployment type with which the requirement should be associated.
        /// This cannot be specified without also specifying the <see cref="ApplicationName"/>.
        /// If this value is <c>null</c> then the requirement is associated with the application and should
        /// be evaluated for all of the application's deployment types.        
        /// </summary>
        public string DeploymentTypeName { get; set; }

        /// <summary>
        /// Gets or sets the model name of the deployment type that should have its requirement evaluated.
        /// </summary>
        public string DeploymentTypeModelName { get; set; }
    }
}
