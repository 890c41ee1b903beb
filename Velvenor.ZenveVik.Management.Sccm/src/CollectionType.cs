/*
 * Names the kind of member a collection holds: user or device.
 */
namespace Velvenor.ZenveVik.Management.Sccm
{
    public enum CollectionType
    {
        Unknown = 0,
        User = 1,
        Device = 2,
    }
}
