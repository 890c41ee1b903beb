/*
 * Outcome of a wizard, either Finished, the zero default, or Canceled.
 */
namespace Velvenor.ZenveVik.Management.ZenveVikBA.Models
{
    public enum WizardResult
    {
        Finished = 0,
        Canceled = 1
    }
}
