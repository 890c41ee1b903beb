/*
 * Byte-backed resource kinds with explicit codes: Unknown 0, UserGroup 3, User 4, Device 5.
 */
namespace Velvenor.ZenveVik.Management.Sccm
{
    public enum ResourceType : byte
    {
        Unknown = 0,
        User = 4,
        Device = 5,
        UserGroup = 3
    }
}
