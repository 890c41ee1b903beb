namespace Velvenor.ZenveVik.Management.Webpage.Models
{
    /// <summary>
    /// What device and user groups share when they are chosen for a software assignment: the ID
    /// and the name by which their members are searched.
    /// </summary>
    public class ResourceGroupBase
    {
        public int ID { get; set; }

        public string Name { get; set; }
    }
}
