/*
 * Classifies a staging step entry as a normal step, a disabled or condition-false group or action,
 * an ignored group or action error, or a first, last or reboot marker.
 */
using System.Web;

namespace Velvenor.ZenveVik.Management.Webpage.Models
{
    public enum StagingStepType
    {
        Unknown = 0,
        Step = 1,
        DisabledGroup = 2,
        DisabledAction = 3,
        GroupConditionFalse = 4,
        ActionConditionFalse = 5,
        IgnoredGroupError = 6,
        IgnoredActionError = 7,
        FirstStep = 8,
        LastStepSuccess = 9,
        LastStepError = 10,
        RebootStep = 11,
        FirstStepAfterReboot = 12
    }
}
