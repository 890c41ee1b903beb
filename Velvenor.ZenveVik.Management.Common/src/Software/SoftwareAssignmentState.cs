/*
 * Holds one software assignment for a resource as plain settable properties: the software label
 * and display name, the install and uninstall collection IDs, the action, its Guid and its current
 * state. Unlike the contract types beside it, it carries no serialization attributes.
 */
using System;

namespace Velvenor.ZenveVik.Management.Common.Software
{
    public class SoftwareAssignmentState
    {
        public SoftwareAssignmentState() 
        {
        }

        public int ID { get; set; }

        public int ResourceID { get; set; }

        public ResourceType ResourceType { get; set; }

        public SoftwareAction SoftwareAction { get; set; }

        public string SoftwareLabel { get; set; }

        public String SoftwareKeyDisplayName { get; set; }

        public string InstallCollectionID { get; set; }

        public string UninstallCollectionID { get; set; }

        public Guid SoftwareAssignmentGuid { get; set; }

        public SoftwareAssignmentStateEnum SoftwareAssignmentStateEnum { get; set; }

        // For error state
        public string ErrorMessage { get; set; }

        public string ErrorArgument { get; set; }
    }
}
