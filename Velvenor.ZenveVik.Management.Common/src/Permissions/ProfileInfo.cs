using System.Runtime.Serialization;

namespace Velvenor.ZenveVik.Management.Common.Permissions
{
    /// <summary>
    /// A profile as listed.
    /// </summary>
    [DataContract]
    public class ProfileInfo
    {
        [DataMember]
        public int ID { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string Description { get; set; }

        [DataMember]
        public bool BuiltIn { get; set; }

        /// <summary>
        /// SID of the Active Directory group whose members the profile applies to.
        /// </summary>
        [DataMember]
        public string ADGroupSID { get; set; }
    }
}
