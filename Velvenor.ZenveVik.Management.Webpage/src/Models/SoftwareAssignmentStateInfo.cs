/*
 * Read-only grid row built only by ConvertFromServiceObject. It copies the assignment's
 * identifiers, software names and error texts, and maps resource type, action and state to web
 * enums through EnumConverter.
 */
using Velvenor.ZenveVik.Management.Lang;
using Velvenor.ZenveVik.Management.Lang.Resources;

namespace Velvenor.ZenveVik.Management.Webpage.Models
{
    /// <summary>
    /// Grid row of a software assignment that is still pending or failed, which can be rerun or
    /// deleted.
    /// </summary>
    public class SoftwareAssignmentStateInfo
    {
        private SoftwareAssignmentStateInfo()
        {
        }

        /// <summary>
        /// ID, ResourceID and ResourceType carry no display name attribute, unlike the labelled
        /// fields below.
        /// </summary>
        public int ID { get; private set; }

        public int ResourceID { get; private set; }

        public ResourceType ResourceType { get; private set; }

        [LocalizedDisplayName("DEPLOYMENT_ACTION", NameResourceType = typeof(NameStrings))]
        public SoftwareAction SoftwareAction { get; private set; }

        [LocalizedDisplayName("SOFTWARE_LABEL", NameResourceType = typeof(NameStrings))]
        public string SoftwareLabel { get; private set; }

        [LocalizedDisplayName("SOFTWARE_KEY_DISPLAY_NAME", NameResourceType = typeof(NameStrings))]
        public string SoftwareKeyDisplayName { get; private set; }

        /// <summary>
        /// Read from SoftwareAssignmentStateEnum, because on the service side
        /// SoftwareAssignmentState is the name of the whole class passed in.
        /// </summary>
        [LocalizedDisplayName("STATE", NameResourceType = typeof(NameStrings))]
        public SoftwareAssignmentState State { get; private set; }

        [LocalizedDisplayName("ERROR_MESSAGE", NameResourceType = typeof(NameStrings))]
        public string ErrorMessage { get; private set; }

        [LocalizedDisplayName("ERROR_ARGUMENT", NameResourceType = typeof(NameStrings))]
        public string ErrorArgument { get; private set; }

        /// <summary>
        /// Every field is read without a null check, so a null service object throws
        /// NullReferenceException; text fields such as ErrorMessage and ErrorArgument pass through
        /// as null when the service leaves them null.
        /// </summary>
        public static SoftwareAssignmentStateInfo ConvertFromServiceObject(Common.Software.SoftwareAssignmentState serviceObject)
        {
            return new SoftwareAssignmentStateInfo
            {
                ID = serviceObject.ID,
                ResourceID = serviceObject.ResourceID,
                ResourceType = EnumConverter.ConvertToWebpageEnum(serviceObject.ResourceType),
                SoftwareAction = EnumConverter.ConvertToWebpageEnum(serviceObject.SoftwareAction),
                SoftwareLabel = serviceObject.SoftwareLabel,
                SoftwareKeyDisplayName = serviceObject.SoftwareKeyDisplayName,
                State = EnumConverter.ConvertToWebpageEnum(serviceObject.SoftwareAssignmentStateEnum),
                ErrorMessage = serviceObject.ErrorMessage,
                ErrorArgument = serviceObject.ErrorArgument
            };
        }
    }
}
