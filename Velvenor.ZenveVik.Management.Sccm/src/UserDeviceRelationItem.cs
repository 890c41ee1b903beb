/*
 * Links one device to one user by ID and name. IsPrimaryRelation marks whether the pairing is the
 * primary one.
 */
namespace Velvenor.ZenveVik.Management.Sccm
{
    public class UserDeviceRelationItem
    {
        public UserDeviceRelationItem()
        {

        }

        public int DeviceID { get; set; }

        public string DeviceName { get; set; }

        public int UserID { get; set; }

        public string UserName { get; set; }

        public string UserDisplayName { get; set; }

        public bool IsPrimaryRelation { get; set; }
    }
}
