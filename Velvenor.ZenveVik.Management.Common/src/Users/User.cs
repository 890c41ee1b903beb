/*
 * Serializable user record with identity and directory data (names, domain, OU path, AD groups), a
 * summary state, and the names of the user's primary devices. NumberOfPrimaryDevices is derived
 * from that name collection rather than stored.
 */
using Velvenor.ZenveVik.Management.Common.Software;
using Velvenor.ZenveVik.Management.Common.WindowsUpdates;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Velvenor.ZenveVik.Management.Common.Users
{
    [DataContract]
    public class User
    {
        [DataMember]
        public int ResourceID { get; set; }

        [DataMember]
        public string FullName { get; set; }

        [DataMember]
        public string UserName { get; set; }

        [DataMember]
        public string DomainName { get; set; }

        [DataMember]
        public string UniqueUserName { get; set; }

        [DataMember]
        public string OUPath { get; set; }

        [DataMember]
        public ICollection<string> ADGroups { get; set; }

        [DataMember]
        public UserSummaryState SummaryState { get; set; }

        [DataMember]
        public ICollection<string> PrimaryDeviceNames { get; set; }

        /// <summary>
        /// Not serialized. Returns 0 when PrimaryDeviceNames is null instead of throwing; otherwise
        /// returns the collection's current count.
        /// </summary>
        public int NumberOfPrimaryDevices
        {
            get
            {
                if (PrimaryDeviceNames != null)
                {
                    return PrimaryDeviceNames.Count;
                }

                return 0;
            }
        }
    }
}
