/*
 * Serializable link between one device and one user, holding their IDs, their names, and whether
 * this is the primary relation. Equals compares every member, GetHashCode combines the same
 * members, and ToString renders them all.
 */
using System;
using System.Runtime.Serialization;

namespace Velvenor.ZenveVik.Management.Common.Software
{
    [DataContract]
    public class UserDeviceRelation
    {
        public UserDeviceRelation()
        {
        }

        [DataMember]
        public int DeviceID { get; set; }

        [DataMember]
        public String DeviceName { get; set; }

        [DataMember]
        public int UserResourceID { get; set; }

        [DataMember]
        public String UserName { get; set; }

        [DataMember]
        public string UserDisplayName { get; set; }

        [DataMember]
        public bool IsPrimaryRelation { get; set; }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            UserDeviceRelation otherUserDeviceRelation = obj as UserDeviceRelation;
            if (otherUserDeviceRelation == null)
            {
                return false;
            }

            // String.Compare with no options is culture-sensitive and case-sensitive. Two nulls
            // compare as equal, but null against an empty string does not.
            return otherUserDeviceRelation.DeviceID == this.DeviceID
                && String.Compare(otherUserDeviceRelation.DeviceName, this.DeviceName) == 0
                && otherUserDeviceRelation.UserResourceID == this.UserResourceID
                && String.Compare(otherUserDeviceRelation.UserName, this.UserName) == 0
                && String.Compare(otherUserDeviceRelation.UserDisplayName, this.UserDisplayName) == 0
                && otherUserDeviceRelation.IsPrimaryRelation == this.IsPrimaryRelation;
        }

        public override int GetHashCode()
        {
            // Null and empty strings both hash as 0. Equals keeps null and empty apart, so two
            // such relations can share a hash without being equal, which hashing permits.
            return this.DeviceID.GetHashCode() 
                ^ (!String.IsNullOrEmpty(this.DeviceName) ? this.DeviceName.GetHashCode() : 0)
                ^ this.UserResourceID.GetHashCode() 
                ^ (!String.IsNullOrEmpty(this.UserName) ? this.UserName.GetHashCode() : 0) 
                ^ (!String.IsNullOrEmpty(this.UserDisplayName) ? this.UserDisplayName.GetHashCode() : 0)
                ^ this.IsPrimaryRelation.GetHashCode();
        }

        public override string ToString()
        {
            // Formats every member into one line; a null name appears as empty text between its
            // quotes.
            return String.Format("DeviceID='{0}', DeviceName='{1}', UserResourceID='{2}', UserName='{3}', UserDisplayName='{4}' IsPrimaryRelation='{5}'", DeviceID, DeviceName, UserResourceID, UserName, UserDisplayName, IsPrimaryRelation);
        }
    }

}
