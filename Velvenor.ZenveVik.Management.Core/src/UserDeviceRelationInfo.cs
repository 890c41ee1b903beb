/*
 * Pairs a device name with a user resource id for matching deployment state rows.
 */
namespace Velvenor.ZenveVik.Management.Core
{
    public class UserDeviceRelationInfo
    {
        public string DeviceName { get; set; }
        public int UserResourceID { get; set; }
    }
}
