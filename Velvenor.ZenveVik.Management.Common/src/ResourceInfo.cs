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

            // Names compare case-insensitively, matching the case-insensitive hash used by
            // GetHashCode. A null name on the compared object compares without throwing.
            return (compareTo.ResourceType == ResourceType) && (compareTo.ResourceID == ResourceID) && String.Equals(compareTo.ResourceName, ResourceName, StringComparison.InvariantCultureIgnoreCase);
        }

        public override int GetHashCode()
        {
            // A null ResourceName throws here.
            return ResourceType.GetHashCode() ^ ResourceID.GetHashCode() ^ StringComparer.InvariantCultureIgnoreCase.GetHashCode(ResourceName);
        }

        public override string ToString()
        {
            return string.Format("ResourceType='{0}', ResourceID='{1}', ResourceName='{2}'", ResourceType, ResourceID, ResourceName);
        }
    }
}
