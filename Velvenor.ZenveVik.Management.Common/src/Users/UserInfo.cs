/*
 * Serializable identity of a user: a resource ID and four name fields. Equality compares all five
 * members, and Clone copies them into a new instance.
 */
using System;
using System.Runtime.Serialization;

namespace Velvenor.ZenveVik.Management.Common.Users
{
    [DataContract]
    public class UserInfo : ICloneable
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

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            UserInfo userInfo = obj as UserInfo;

            if (userInfo == null)
            {
                return false;
            }

            // CompareOrdinal compares exact characters, so users whose names differ only in case
            // are unequal; two nulls compare as equal.
            return userInfo.ResourceID == this.ResourceID
                && String.CompareOrdinal(userInfo.FullName, this.FullName) == 0
                && String.CompareOrdinal(userInfo.UserName, this.UserName) == 0
                && String.CompareOrdinal(userInfo.DomainName, this.DomainName) == 0
                && String.CompareOrdinal(userInfo.UniqueUserName, this.UniqueUserName) == 0;
        }

        public override int GetHashCode()
        {
            // Null and empty names both hash as 0. This stays consistent with Equals because equal
            // users have identical strings.
            return ResourceID.GetHashCode() 
                ^ (!String.IsNullOrEmpty(this.FullName) ? this.FullName.GetHashCode() : 0)
                ^ (!String.IsNullOrEmpty(this.UserName) ? this.UserName.GetHashCode() : 0) 
                ^ (!String.IsNullOrEmpty(this.DomainName) ? this.DomainName.GetHashCode() : 0)
                ^ (!String.IsNullOrEmpty(this.UniqueUserName) ? this.UniqueUserName.GetHashCode() : 0);
        }

        /// <summary>
        /// Returns object as ICloneable requires, so callers cast the result back to UserInfo. The
        /// copy equals the source under Equals until either one changes.
        /// </summary>
        public object Clone()
        {
            // Shallow copy
            return new UserInfo
            {
                ResourceID = ResourceID,
                FullName = FullName,
                UserName = UserName,
                DomainName = DomainName,
                UniqueUserName = UniqueUserName
            };
        }
    }
}
