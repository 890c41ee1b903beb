/*
 * Read-only record of one deployment type's state on a device, built only by
 * ConvertFromServiceObject. It copies the names, times, codes and texts from the service, and maps
 * the enforcement state and exit code type to web enums through EnumConverter.
 */
using System;
using Velvenor.ZenveVik.Management.Lang;
using Velvenor.ZenveVik.Management.Lang.Resources;

namespace Velvenor.ZenveVik.Management.Webpage.Models
{
    /// <summary>
    /// State of one deployment type of an application on a device, for the deployment type tabs.
    /// </summary>
    public class SoftwareDeploymentDTState
    {
        /// <summary>
        /// Private, so outside code can neither create nor change an instance.
        /// </summary>
        private SoftwareDeploymentDTState()
        {
        }

        [LocalizedDisplayName("DEPLOYMENT_TYPE_NAME", NameResourceType = typeof(NameStrings))]
        public string DeploymentTypeName { get; private set; }

        [LocalizedDisplayName("DEPLOYMENT_TYPE_MODEL_NAME", NameResourceType = typeof(NameStrings))]
        public string DeploymentTypeModelName { get; private set; }

        /// <summary>
        /// Labelled with the LAST_STATE_TIME key although the property is called LastStatusTime; it
        /// is null whenever the service object's value is null.
        /// </summary>
        [LocalizedDisplayName("LAST_STATE_TIME", NameResourceType = typeof(NameStrings))]
        public DateTime? LastStatusTime { get; private set; }

        /// <summary>
        /// Nullable, so three cases reach the view: true, false, and no value from the service.
        /// </summary>
        public bool? IsLastStatusFromLatestRevision { get; private set; }

        /// <summary>
        /// The enforcement state arrives in three forms, all copied separately: this raw code, the
        /// service's description text and the mapped EnforcementState enum. Nothing here checks
        /// that they agree.
        /// </summary>
        public int? EnforcementStateCode { get; private set; }

        [LocalizedDisplayName("ENFORCEMENT_STATE", NameResourceType = typeof(NameStrings))]
        public string EnforcementStateDescription { get; private set; }

        public DeploymentEnforcementState EnforcementState { get; private set; }

        /// <summary>
        /// ExitCode, ExitCodeHex and ExitCodeDescription likewise come from the service side by
        /// side; this class does not derive the hex text from ExitCode.
        /// </summary>
        [LocalizedDisplayName("EXIT_CODE", NameResourceType = typeof(NameStrings))]
        public int? ExitCode { get; private set; }

        public string ExitCodeHex { get; private set; }

        public string ExitCodeDescription { get; private set; }

        [LocalizedDisplayName("EXIT_CODE_TYPE", NameResourceType = typeof(NameStrings))]
        public ExitCodeType ExitCodeDTType { get; private set; }

        public string ExitCodeDTName { get; private set; }

        public string ExitCodeDTDescription { get; private set; }

        public static SoftwareDeploymentDTState ConvertFromServiceObject(Common.Software.SoftwareDeploymentDTState serviceObject)
        {
            return new SoftwareDeploymentDTState
            {
                DeploymentTypeName = serviceObject.DeploymentTypeName,
                DeploymentTypeModelName = serviceObject.DeploymentTypeModelName,
                LastStatusTime = serviceObject.LastStatusTime,
                IsLastStatusFromLatestRevision = serviceObject.IsLastStatusFromLatestRevision,
                EnforcementStateCode = serviceObject.EnforcementStateCode,
                EnforcementStateDescription = serviceObject.EnforcementStateDescription,
                EnforcementState = EnumConverter.ConvertToWebpageEnum(serviceObject.EnforcementState),
                ExitCode = serviceObject.ExitCode,
                ExitCodeHex = serviceObject.ExitCodeHex,
                ExitCodeDescription = serviceObject.ExitCodeDescription,
                ExitCodeDTType = EnumConverter.ConvertToWebpageEnum(serviceObject.ExitCodeDTType),
                ExitCodeDTName = serviceObject.ExitCodeDTName,
                ExitCodeDTDescription = serviceObject.ExitCodeDTDescription
            };
        }
    }
}
