/*
 * Three task sequence states numbered from one, so the default value zero matches none of them.
 */
namespace Velvenor.ZenveVik.Management.Sccm
{
    public enum TaskSequenceState
    {
        Staged = 1,
        Running = 2,
        Failed = 3
    }
}
