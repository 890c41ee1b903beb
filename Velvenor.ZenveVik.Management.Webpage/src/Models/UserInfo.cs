/*
 * Carries only a user's identity fields: the ID and the full, user, domain and unique names. It
 * uses the same display-name format and resource description as User. Conversion in and out copies
 * these five fields one to one, mapping ID to the service ResourceID; no permissions, states or
 * lists are involved.
 */
using Velvenor.ZenveVik.Management.Lang;
using Velvenor.ZenveVik.Management.Lang.Resources;
using System;

namespace Velvenor.ZenveVik.Management.Webpage.Models
{
    public class UserInfo : IResource
    {
        public int ID { get; set; }

        [LocalizedDisplayName("NAME", NameResourceType = typeof(NameStrings))]
        public string FullName { get; set; }

        [LocalizedDisplayName("USER_NAME", NameResourceType = typeof(NameStrings))]
        public string UserName { get; set; }

        /// <summary>
        /// A null part prints as empty, so FullName "X" with no unique name gives "X ()".
        /// </summary>
        [LocalizedDisplayName("NAME", NameResourceType = typeof(NameStrings))]
        public string UserDisplayName => string.Format("{0} ({1})", FullName, UniqueUserName);

        [LocalizedDisplayName("DOMAIN_NAME", NameResourceType = typeof(NameStrings))]
        public string DomainName { get; set; }

        [LocalizedDisplayName("UNIQUE_USER_NAME", NameResourceType = typeof(NameStrings))]
        public string UniqueUserName { get; set; }

        /// <summary>
        /// Returns the resource as type User named by UniqueUserName, which matches what User
        /// reports for the same person.
        /// </summary>
        public ResourceInfo GetResourceInfo()
        {
            return new ResourceInfo()
            {
                ID = this.ID,
                Name = this.UniqueUserName,
                Type = ResourceType.User
            };
        }

        /// <summary>
        /// There is no null check here. A null argument raises NullReferenceException at the first
        /// member read, whereas User throws ArgumentNullException.
        /// </summary>
        public static UserInfo ConvertFromServiceObject(Common.Users.UserInfo serviceUserInfo)
        {
            return new UserInfo()
            {
                ID = serviceUserInfo.ResourceID,
                FullName = serviceUserInfo.FullName,
                UserName = serviceUserInfo.UserName,
                DomainName = serviceUserInfo.DomainName,
                UniqueUserName = serviceUserInfo.UniqueUserName
            };
        }

        public Common.Users.UserInfo ToServiceObject()
        {
            return new Common.Users.UserInfo()
            {
                ResourceID = this.ID,
                FullName = this.FullName,
                UserName = this.UserName,
                DomainName = this.DomainName,
                UniqueUserName = this.UniqueUserName
            };
        }
    }
}
