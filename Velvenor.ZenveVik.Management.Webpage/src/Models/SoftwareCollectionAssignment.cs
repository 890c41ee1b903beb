/*
 * Request model for one install or uninstall of software on one resource, going only toward the
 * server. ConvertToServiceObject copies the strings and converts the resource and both enums to
 * their service forms.
 */
namespace Velvenor.ZenveVik.Management.Webpage.Models
{
    /// <summary>
    /// One piece of software to install or uninstall on one resource.
    /// </summary>
    public class SoftwareCollectionAssignment
    {
        public ResourceInfo ResourceInfo { get; set; }

        public string SoftwareKey { get; set; }

        public string SoftwareKeyDisplayName { get; set; }

        public string SoftwareLabel { get; set; }

        public MemberType MemberType { get; set; }

        public string InstallCollectionID { get; set; }

        public string UninstallCollectionID { get; set; }

        public SoftwareAction SoftwareAction { get; set; }

        public Common.Software.SoftwareCollectionAssignment ConvertToServiceObject()
        {
            // ResourceInfo must be set before converting, since a null ResourceInfo throws
            // NullReferenceException when the call is made on it. The other properties may be null
            // or default and are passed on as they are.
            return new Common.Software.SoftwareCollectionAssignment
            {
                ResourceInfo = this.ResourceInfo.ConvertToServiceObject(),
                SoftwareKey = this.SoftwareKey,
                SoftwareKeyDisplayName = this.SoftwareKeyDisplayName,
                SoftwareLabel = this.SoftwareLabel,
                MemberType = EnumConverter.ConvertToServiceEnum(this.MemberType),
                InstallCollectionID = this.InstallCollectionID,
                UninstallCollectionID = this.UninstallCollectionID,
                SoftwareAction = EnumConverter.ConvertToServiceEnum(this.SoftwareAction)
            };
        }
    }
}
