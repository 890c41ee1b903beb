using System;
using System.Runtime.Serialization;

namespace Velvenor.ZenveVik.Management.Common
{
    /// <summary>
    /// Provides information about a resource which enables client app to redirect to peerland.
    /// In particular, used for server alerts.
    /// </summary>
    [DataContract]
    public class ResourceInfo
    {
        public ResourceInfo()
        {
        }

        /// <summary>
        /// Sets all three identifying members used by Equals and GetHashCode.
        /// </summary>
        public ResourceInfo(ResourceType resourceType, int resourceID, String resourceName)
        {
            ResourceType = resourceType;
            ResourceID = resourceID;
            ResourceName = resourceName;
        }

        /// <summary>
        /// Gets or sets the type of resource.
        /// </summary>
        [DataMember]
        public ResourceType ResourceType { get; set; }

        /// <summary>
        /// Gets or sets resource ID.
        /// </summary>
        [DataMember]
        public int ResourceID { get; set; }

        /// <summary>
        /// Gets or sets resource name.
        /// </summary>
        [DataMember]
        public String ResourceName { get; set; }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            var compareTo = obj as ResourceInfo;

            if (compareTo == null)
            {
                return false;
            }

            // Names compare case-insensitively, but GetHashCode uses the case-sensitive string
            // hash, so names differing only in case can hash differently. A null name on the
            // compared object throws.
            return (compareTo.ResourceType == ResourceType) && (compareTo.ResourceID == ResourceID) && (compareTo.ResourceName.Equals(ResourceName, StringComparison.InvariantCultureIgnoreCase));
        }

        public override int GetHashCode()
        {
            // A null ResourceName throws here.
            return ResourceType.GetHashCode() ^ ResourceID.GetHashCode() ^ ResourceName.GetHashCode();
        }

        public override string ToString()
        {
            return string.Format("ResourceType='{0}', ResourceID='{1}', ResourceName='{2}'", ResourceType, ResourceID, ResourceName);
        }
    }
}
