/*
 * Kinds of package operation, with Unknown as the zero default.
 */
namespace Velvenor.ZenveVik.Management.ZenveVikBA.Models
{
    public enum PackageAction
    {
        Unknown = 0,
        None,
        Install,
        Update,
        Uninstall
    }
}
