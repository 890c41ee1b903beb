/*
 * Read-only grid row of one application deployment, built only by ConvertFromServiceObject. It
 * copies the assignment ID, application and collection names, enforcement fields and status time.
 * It also converts the nested user-device relation, and maps action, intent and enforcement state
 * through EnumConverter.
 */
using System;
using Velvenor.ZenveVik.Management.Lang;
using Velvenor.ZenveVik.Management.Lang.Resources;

namespace Velvenor.ZenveVik.Management.Webpage.Models
{
    /// <summary>
    /// Grid row of one application deployment on a user-device relation.
    /// </summary>
    public class SoftwareDeploymentStateInfo
    {
        private SoftwareDeploymentStateInfo()
        {
        }

        public int AssignmentID { get; private set; }

        /// <summary>
        /// May be null: the conversion below keeps a missing relation as null, so any use of it
        /// must check first.
        /// </summary>
        public UserDeviceRelation UserDeviceRelation { get; private set; }

        [LocalizedDisplayName("APPLICATION_NAME", NameResourceType = typeof(NameStrings))]
        public string ApplicationName { get; private set; }

        [LocalizedDisplayName("APPLICATION_MODEL_NAME", NameResourceType = typeof(NameStrings))]
        public string ApplicationModelName { get; private set; }

        [LocalizedDisplayName("DEPLOYMENT_ACTION", NameResourceType = typeof(NameStrings))]
        public SoftwareAction DeploymentAction { get; private set; }

        [LocalizedDisplayName("DEPLOYMENT_INTENT", NameResourceType = typeof(NameStrings))]
        public SoftwareDeploymentIntent DeploymentIntent { get; private set; }

        /// <summary>
        /// CollectionID and CollectionName are copied as two separate strings, and nothing here
        /// checks that they name the same collection.
        /// </summary>
        [LocalizedDisplayName("COLLECTION_ID", NameResourceType = typeof(NameStrings))]
        public string CollectionID { get; private set; }

        [LocalizedDisplayName("COLLECTION_NAME", NameResourceType = typeof(NameStrings))]
        public string CollectionName { get; private set; }

        /// <summary>
        /// As in SoftwareDeploymentDTState, the enforcement state comes in three forms at once: raw
        /// code, service description and mapped enum. They are copied independently and never
        /// checked against each other.
        /// </summary>
        public int? EnforcementStateCode { get; private set; }

        [LocalizedDisplayName("ENFORCEMENT_STATE", NameResourceType = typeof(NameStrings))]
        public string EnforcementStateDescription { get; private set; }

        public DeploymentEnforcementState EnforcementState { get; private set; }

        /// <summary>
        /// The label key is LAST_STATE_TIME on a property named LastStatusTime; it is nullable, as
        /// is IsLastStatusFromLatestRevision below.
        /// </summary>
        [LocalizedDisplayName("LAST_STATE_TIME", NameResourceType = typeof(NameStrings))]
        public DateTime? LastStatusTime { get; private set; }

        public bool? IsLastStatusFromLatestRevision { get; private set; }

        public static SoftwareDeploymentStateInfo ConvertFromServiceObject(Common.Software.SoftwareDeploymentState serviceObject)
        {
            // The relation is the only nested object converted and the only field guarded against
            // null; a null serviceObject itself still throws NullReferenceException on the first
            // read.
            return new SoftwareDeploymentStateInfo
            {
                AssignmentID = serviceObject.AssignmentID,
                UserDeviceRelation = serviceObject.UserDeviceRelation == null ? null : UserDeviceRelation.ConvertFromServiceObject(serviceObject.UserDeviceRelation),
                ApplicationName = serviceObject.ApplicationName,
                ApplicationModelName = serviceObject.ApplicationModelName,
                DeploymentAction = EnumConverter.ConvertToWebpageEnum(serviceObject.DeploymentAction),
                DeploymentIntent = EnumConverter.ConvertToWebpageEnum(serviceObject.DeploymentIntent),
                CollectionID = serviceObject.CollectionID,
                CollectionName = serviceObject.CollectionName,
                EnforcementStateCode = serviceObject.EnforcementStateCode,
                EnforcementStateDescription = serviceObject.EnforcementStateDescription,
                EnforcementState = EnumConverter.ConvertToWebpageEnum(serviceObject.EnforcementState),
                LastStatusTime = serviceObject.LastStatusTime,
                IsLastStatusFromLatestRevision = serviceObject.IsLastStatusFromLatestRevision
            };
        }
    }
}
