using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Velvenor.ZenveVik.Management.Common.Permissions
{
    /// <summary>
    /// The profiles the caller holds, and the limits they give together.
    /// </summary>
    [DataContract]
    public class AuthorizedProfileCollection
    {
        public AuthorizedProfileCollection(ICollection<Profile> profiles, ProfileSettings profileSettings)
        {
            Profiles = profiles;
            ProfileSettings = profileSettings;
        }

        [DataMember]
        public ICollection<Profile> Profiles { get; set; }

        [DataMember]
        public ProfileSettings ProfileSettings { get; set; }
    }
}
