/*
 * Progress states of a setup task, with None as the zero default.
 */
namespace Velvenor.ZenveVik.Management.ZenveVikBA.Models
{
    public enum SetupTaskState
    {
        None = 0,
        InProgress,
        Success,
        Error,
        Completed,
    }
}
