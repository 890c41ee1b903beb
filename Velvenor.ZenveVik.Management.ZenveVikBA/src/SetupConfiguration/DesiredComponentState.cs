/*
 * Target state of a component, with Unknown as the zero default.
 */
namespace Velvenor.ZenveVik.Management.ZenveVikBA.SetupConfiguration
{
    public enum DesiredComponentState
    {
        Unknown = 0,
        Present = 1,
        Absent = 2
    }
}
