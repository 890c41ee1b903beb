/*
 * Holds a user's IDs and names, together with the resource ID of one device the user is tied to.
 */
namespace Velvenor.ZenveVik.Management.Sccm
{
    public class UserInfoItem
    {
        public UserInfoItem()
        {

        }

        public int ResourceID { get; set; }

        public string FullName { get; set; }

        public string UserName { get; set; }

        public string DomainName { get; set; }

        public string UniqueUserName { get; set; }

        public int DeviceResourceID { get; set; }
    }
}
