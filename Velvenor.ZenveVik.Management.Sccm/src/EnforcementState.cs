/*
 * Defines six enforcement states numbered zero to five by declaration order.
 */
namespace Velvenor.ZenveVik.Management.Sccm
{
    public enum EnforcementState
    {
        NoStatus,
        Success,
        InProgress,
        RequirementsNotMet,
        Unknown,
        Error
    }
}
