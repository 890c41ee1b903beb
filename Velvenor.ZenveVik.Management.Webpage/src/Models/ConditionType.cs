/*
 * Condition kinds with explicit numeric values 4, 5 and 6.
 */
namespace Velvenor.ZenveVik.Management.Webpage.Models {
    public enum ConditionType {
        DeviceVariable = 4,
        DeviceName = 5,
        DeviceTypeName = 6
    }
}
