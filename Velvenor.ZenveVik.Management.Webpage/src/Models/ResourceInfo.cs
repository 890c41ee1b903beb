using System;

namespace Velvenor.ZenveVik.Management.Webpage.Models
{
    /// <summary>
    /// A device, user or user group chosen on a page. Two infos are equal when type, ID and name
    /// (ignoring case) agree, as on the server, so a resource listed as exception is found again.
    /// </summary>
    public class ResourceInfo
    {
        public ResourceInfo()
        {
        }

        public ResourceInfo(ResourceType resourceType, int resourceID, string resourceName)
        {
            Type = resourceType;
            ID = resourceID;
            Name = resourceName;
        }

        public int ID { get; set; }

        public string Name { get; set; }

        public ResourceType Type { get; set; }

        /// <summary>
        /// The server calls a user group plain Group.
        /// </summary>
        public Common.ResourceInfo ConvertToServiceObject()
        {
            return new Common.ResourceInfo(EnumConverter.ConvertToServiceEnum(Type), ID, Name);
        }

        public override bool Equals(object obj)
        {
            var compareTo = obj as ResourceInfo;
            return compareTo != null && compareTo.Type == Type && compareTo.ID == ID
                && string.Equals(compareTo.Name, Name, StringComparison.InvariantCultureIgnoreCase);
        }

        public override int GetHashCode()
        {
            return Type.GetHashCode() ^ ID.GetHashCode();
        }
    }
}
