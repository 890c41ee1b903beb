/*
 * Data contract that ties one resource to a piece of software: the resource, the software key with
 * its display name and label, the member type, the install and uninstall collection IDs, and the
 * action to take. Every member is settable and serialized.
 */
using System.Runtime.Serialization;

namespace Velvenor.ZenveVik.Management.Common.Software
{
    [DataContract]
    public class SoftwareCollectionAssignment
    {
        public SoftwareCollectionAssignment()
        {
        }

        [DataMember]
        public ResourceInfo ResourceInfo { get; set; }

        [DataMember]
        public string SoftwareKey { get; set; }

        [DataMember]
        public string SoftwareKeyDisplayName { get; set; }

        [DataMember]
        public string SoftwareLabel { get; set; }

        [DataMember]
        public MemberType MemberType { get; set; }

        [DataMember]
        public string InstallCollectionID { get; set; }

        [DataMember]
        public string UninstallCollectionID { get; set; }

        [DataMember]
        public SoftwareAction SoftwareAction { get; set; }
    }
}
