namespace Velvenor.ZenveVik.Management.Sccm
{
    /// <summary>
    /// One collection of the site: its ID, name and the kind of members it holds.
    /// </summary>
    public class CollectionItem
    {
        public CollectionItem()
        {

        }

        public string CollectionID { get; set; }

        public string CollectionName { get; set; }

        public CollectionType CollectionType { get; set; }
    }
}
