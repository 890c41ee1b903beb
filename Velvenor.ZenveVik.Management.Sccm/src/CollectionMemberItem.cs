namespace Velvenor.ZenveVik.Management.Sccm
{
    /// <summary>
    /// One member (device, user or user group) of a collection.
    /// </summary>
    public class CollectionMemberItem
    {
        public CollectionMemberItem()
        {

        }

        public string CollectionID { get; set; }

        public CollectionType CollectionType { get; set; }

        public int ResourceID { get; set; }

        public ResourceType ResourceType { get; set; }

        public string ResourceName { get; set; }
    }
}
