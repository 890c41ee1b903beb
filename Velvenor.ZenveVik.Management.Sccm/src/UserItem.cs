/*
 * Holds a user's identity, OU path, group names and primary device names.
 */
namespace Velvenor.ZenveVik.Management.Sccm
{
    using System.Collections.Generic;

    public class UserItem
    {
        public UserItem()
        {

        }

        public int ResourceID { get; set; }

        public string FullName { get; set; }

        public string UserName { get; set; }

        public string DomainName { get; set; }

        public string UniqueUserName { get; set; }

        public string UserOUPath { get; set; }

        /// <summary>
        /// Not created by the constructor, so it is null until a caller assigns a collection.
        /// </summary>
        public ICollection<string> GroupMembershipNames { get; set; }

        public ICollection<string> PrimaryDeviceNames { get; set; }
    }
}
